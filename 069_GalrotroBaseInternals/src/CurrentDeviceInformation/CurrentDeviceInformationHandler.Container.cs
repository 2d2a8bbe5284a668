namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
	#region Usings

	using System;
	using System.IO;
	using Galrotro.Base.Contracts;
  using System.Threading;
  using System.Diagnostics;
  using System.Runtime.InteropServices;
  using System.Text;
	using System.Security.AccessControl;
	using System.Security.Principal;

	#endregion

	#region ContainerInfo class

  internal class ContainerInfo
  {
    #region Fields

    private readonly IWin32Kernel32Dll kernel32Api;

    #endregion Fields


    #region Properties

    internal bool IsWriter { get; private set; }

    internal bool IsObjectOwner { get; private set; }

    internal Mutex MainMutex { get; set; }

    internal IntPtr FileMapping { get; set; }

    internal IntPtr MainView { get; set; }

    internal Int32 ContainerSize { get; set; }

    #endregion Properties

    internal void CloseMainMutex()
    {
      if (MainMutex == null)
      {
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseMainMutex: MainMutex is null");
      }
      else
      {
        if (IsObjectOwner)
        {
          CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseMainMutex: IsObjectOwner");
          MainMutex.Close();
        }

        MainMutex = null;

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseMainMutex: closed");
      }
    }

    internal void CloseFileMapping()
    {
      if (FileMapping == IntPtr.Zero)
      {
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseFileMapping: FileMapping is Zero");
      }
      else
      {
        if (IsObjectOwner)
        {
          CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseFileMapping: IsObjectOwner");
        }

        kernel32Api.CliCloseHandle(FileMapping);

        FileMapping = IntPtr.Zero;

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseFileMapping: closed");
      }
    }

    internal void CloseMainView()
    {
      if (MainView == IntPtr.Zero)
      {
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseMainView: MainView is Zero");
      }
      else
      {
        kernel32Api.CliUnmapViewOfFile(MainView);
        MainView = IntPtr.Zero;

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CloseMainView: closed");
      }
    }

    #region Constructor

    internal ContainerInfo(IWin32Kernel32Dll kernel32Api, Boolean isWriter, Boolean isObjectOwner)
    {
      this.kernel32Api = kernel32Api;

      IsWriter = isWriter;
      IsObjectOwner = isObjectOwner;
      MainMutex = null;
      FileMapping = IntPtr.Zero;
      MainView = IntPtr.Zero;
      ContainerSize = 0;
    }

    #endregion

  }

	#endregion

	#region Container class

  internal enum ContainerResult
  {
    Success = 0,
    TooLongContent = 1,
    NoContent = 2
  }

  internal class Container : IDisposable
  {
    #region Constants

    private const String MainMutexNameExt = ".Mutant";
    private const String FileMappingNameExt = ".Section";
    
    private const Int32 HeaderLength = 8; // dve integeri po 4 bajta
      private const Int32 MaximumContentLengthPosition = 0;
      private const Int32 CurrentContentLengthPosition = 4;

    #endregion Constants
    
    #region Private fields

    private readonly ContainerInfo containerInfo;
    
    private Boolean isDisposed;

    #endregion Private fields
    
    #region Private members

    private Int32 CurrentContentLength
    {
      get { return Marshal.ReadInt32(containerInfo.MainView, CurrentContentLengthPosition); }
      set { Marshal.WriteInt32(containerInfo.MainView, CurrentContentLengthPosition, value); }
    }

    #endregion Private members
    
    #region Internal members

    internal ContainerResult Read(out String content)
    {
      if (isDisposed)
      {
        throw new ObjectDisposedException("Container");
      }

      if (containerInfo.IsWriter)
      {
        throw new InvalidOperationException("This is writer container");
      }

      CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Read: acquiring MainMutex");

      containerInfo.MainMutex.WaitOne();

      CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Read: MainMutex acquired");
        
      try
      {
        content = null;

        Int32 currentContentLength = CurrentContentLength;

        if (currentContentLength < 1)
          {
              CurrentDeviceInformationHandler.LogMessage(TraceLevel.Warning, "Read: there is no content to be read");
              return ContainerResult.NoContent;
          }

        if (currentContentLength > containerInfo.ContainerSize)
          {
              CurrentDeviceInformationHandler.LogMessage(TraceLevel.Warning, "Read: container content is too long ({0} > {1} bytes)", currentContentLength, containerInfo.ContainerSize);
              return ContainerResult.TooLongContent;
          }

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Read: CurrentContentLength={0}", currentContentLength);
        
        Byte[] contentBuffer = new Byte[currentContentLength];

        // Read current content

        for(Int32 j = 0; j < currentContentLength; j++)
        {
            // kopiramo jedan bajt u buffer

            contentBuffer[j] = Marshal.ReadByte(containerInfo.MainView, HeaderLength + j);
        }

        content = Encoding.UTF8.GetString(contentBuffer);

        return ContainerResult.Success;
      }
      finally
      {
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Read: releasing MainMutex");

        containerInfo.MainMutex.ReleaseMutex();

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Read: MainMutex released");
      }
    }

    internal ContainerResult Write(String content)
    {
      if (isDisposed)
      {
        throw new ObjectDisposedException("Container");
      }

      if (!containerInfo.IsWriter)
      {
        throw new InvalidOperationException("This is reader container");
      }

      if (content == null)
      {
        throw new ArgumentNullException("content");
      }

      CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Write: acquiring MainMutex");

      containerInfo.MainMutex.WaitOne();

      CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Write: MainMutex acquired");
      
      try
      {
        Byte[] contentBytes = Encoding.UTF8.GetBytes(content);

        Int32 newContentLength = contentBytes.Length;

        if (newContentLength > containerInfo.ContainerSize)
        {
          CurrentDeviceInformationHandler.LogMessage(TraceLevel.Warning, "Write: container content is too long ({0} -> {1} bytes)", content, newContentLength);

          return ContainerResult.TooLongContent;
        }

        // Set current content length in the header

        CurrentContentLength = newContentLength;

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Write: CurrentContentLength={0}", newContentLength);

        // Write current content

        for(Int32 j = 0; j < newContentLength; j++)
        {
            // kopiramo content u memoriju
            Marshal.WriteByte(containerInfo.MainView, HeaderLength + j, contentBytes[j]);
        }

        return ContainerResult.Success;
      }
      finally
      {
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Write: releasing MainMutex");

        containerInfo.MainMutex.ReleaseMutex();

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "Write: MainMutex released");
      }
    }

    #endregion Internal members

    #region IDisposable.Dispose implementation

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(Boolean disposeManaged)
    {
      if(!isDisposed)
      {
        try
        {
          try
          {
            containerInfo.MainMutex.WaitOne();

            containerInfo.CloseMainView();
            containerInfo.CloseFileMapping();
            containerInfo.MainMutex.ReleaseMutex();

            containerInfo.CloseMainMutex();
          }
          catch
          {
          }
        }
        finally
        {
          isDisposed = true;
        }
      }
    }
    
    #endregion IDisposable.Dispose implementation

    #region Finallizer

    ~Container()
    {
      Dispose(false);
    }

    #endregion Finallizer

		#region Helper methods

		private static void LogCommonObjectSecurity(CommonObjectSecurity info)
		{
			Type t = typeof (NTAccount);

			CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, info.GetSecurityDescriptorSddlForm(AccessControlSections.All));

			AuthorizationRuleCollection arc = info.GetAccessRules(true, true, t);
			int i = 1;
			foreach (AuthorizationRule ar in arc)
			{
				string m =
					i + "C.   " + ar.IdentityReference.Value + ";" + ar.InheritanceFlags + ";" + ar.IsInherited + ";" + ar.PropagationFlags;

				CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, m);

				i++;
			}

			arc = info.GetAuditRules(true, true, t);
			i = 1;
			foreach (AuthorizationRule ar in arc)
			{
				string m =
					i + "A.   " + ar.IdentityReference.Value + ";" + ar.InheritanceFlags + ";" + ar.IsInherited + ";" + ar.PropagationFlags;

				CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, m);

				i++;
			}
		}

		private static void LogMutexSecurity(MutexSecurity info)
		{
#if TRACE
			CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "MUTANT");

			LogCommonObjectSecurity(info);
#endif
		}

		#endregion

    #region Static members

    internal static Container CreateContainer(IWin32Kernel32Dll kernel32Api, Boolean isWriter, Int32 containerSize, String containerName)
    {
      if(kernel32Api == null)
      {
        throw new ArgumentNullException("kernel32Api");
      }

      if(containerSize < 1)
      {
        throw new ArgumentOutOfRangeException("containerSize");
      }      

      if(containerName == null)
      {
        throw new ArgumentNullException("containerName");
      }
      
      CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CreateContainer: writer={0}; size={1}; name={2}", isWriter, containerSize, containerName);

      ContainerInfo containerInfo = new ContainerInfo(kernel32Api, isWriter, true);

      try
      {
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CreateContainer: MainMutex is being created");

        Boolean createdNew;
        containerInfo.MainMutex = new Mutex(true, containerName + MainMutexNameExt, out createdNew);

        if (!createdNew)
        {
          containerInfo.MainMutex.WaitOne();
        }

		CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CreateContainer: MainMutex is created");

		LogMutexSecurity(containerInfo.MainMutex.GetAccessControl());

		// dozvoljavamo drugim korisnicima da rade sa mutexom
		MutexSecurity ms = containerInfo.MainMutex.GetAccessControl();

		// Identify the built-in Users group.
		SecurityIdentifier everyone =
			new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

		// Create the new rule and add it.
		MutexAccessRule mar = new MutexAccessRule(everyone, MutexRights.Modify|MutexRights.ReadPermissions|MutexRights.Synchronize,
												AccessControlType.Allow);

		ms.AddAccessRule(mar);

		containerInfo.MainMutex.SetAccessControl(ms);

		LogMutexSecurity(containerInfo.MainMutex.GetAccessControl());

        Int32 fileMappingLength = HeaderLength + containerSize;

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CreateContainer: fileMappingLength={0}", fileMappingLength);

        IntPtr fileMapping;
        
        kernel32Api.CliCreateFileMapping(
          Win32Page.ReadWrite,
          fileMappingLength,                        // size of file-mapping object
          containerName + FileMappingNameExt,       // name of file-mapping object
          out fileMapping);                         // mapping object handle

        containerInfo.FileMapping = fileMapping;
        
        IntPtr mainView;
        
        kernel32Api.CliMapViewOfFile(
          containerInfo.FileMapping,                // handle of the map object
          Win32FileMap.Write,                    // read/write permission
          0,                                        // high-order 32 bits of file offset 
          0,                                        // low-order 32 bits of file offset
          out mainView);                            // pointer to mapped view of file 
        
        containerInfo.MainView = mainView;

        // Set container limits

        Marshal.WriteInt32(containerInfo.MainView, MaximumContentLengthPosition, containerSize);
        Marshal.WriteInt32(containerInfo.MainView, CurrentContentLengthPosition, 0);

        containerInfo.ContainerSize = containerSize;

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CreateContainer: MainMutex is being released");

        containerInfo.MainMutex.ReleaseMutex();

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "CreateContainer: MainMutex is released");

				return new Container(containerInfo);
      }
      catch(Exception ex)
      {
        containerInfo.CloseMainMutex();
        containerInfo.CloseMainView();
        containerInfo.CloseFileMapping();

        CurrentDeviceInformationHandler.LogException(ex);

        return null;
      }
    }

    internal static Container OpenContainer(IWin32Kernel32Dll kernel32Api, bool isWriter, String containerName)
    {
      if(kernel32Api == null)
      {
        throw new ArgumentNullException("kernel32Api");
      }
      
      if(containerName == null)
      {
        throw new ArgumentNullException("containerName");
      }

      CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "OpenContainer: writer={0}; name={1}", isWriter, containerName);
      
      ContainerInfo containerInfo = new ContainerInfo(kernel32Api, isWriter, false);
      
      try
      {
        MutexRights rights = 
          MutexRights.Modify |
          MutexRights.ReadPermissions |
          MutexRights.Synchronize;                          
                                      
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "OpenContainer: MainMutex is being opened");
        
        containerInfo.MainMutex = Mutex.OpenExisting(containerName + MainMutexNameExt, rights);

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "OpenContainer: MainMutex is opened");

				LogMutexSecurity(containerInfo.MainMutex.GetAccessControl());
	      
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "OpenContainer: acquiring MainMutex");

        containerInfo.MainMutex.WaitOne();

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "OpenContainer: MainMutex is acquired");

        IntPtr fileMapping;
       
        kernel32Api.CliOpenFileMapping(
          isWriter ? Win32FileMap.Write : Win32FileMap.Read,
          true,
          containerName + FileMappingNameExt, 
          out fileMapping);
       
        containerInfo.FileMapping = fileMapping;

        IntPtr mainView;
        
        kernel32Api.CliMapViewOfFile(
          containerInfo.FileMapping,                  // handle of the map object
          isWriter ? Win32FileMap.Write : Win32FileMap.Read, // read/write permission for a writer, else read
          0,                                          // high-order 32 bits of file offset 
          0,                                          // low-order 32 bits of file offset
          out mainView);                              // pointer to mapped view of file 
        
        containerInfo.MainView = mainView;

        containerInfo.ContainerSize = Marshal.ReadInt32(containerInfo.MainView, MaximumContentLengthPosition);

        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "OpenContainer: MainMutex is being released");

        containerInfo.MainMutex.ReleaseMutex();
        
        CurrentDeviceInformationHandler.LogMessage(TraceLevel.Verbose, "OpenContainer: MainMutex is released");

				return new Container(containerInfo);
      }
      catch(Exception ex)
      {
        containerInfo.CloseMainMutex();
        containerInfo.CloseMainView();
        containerInfo.CloseFileMapping();
        
        CurrentDeviceInformationHandler.LogException(ex);
        
				return null;
      }
    }

    #endregion Static members

    #region Constructor

    private Container(ContainerInfo containerInfo)
    {
      if(containerInfo == null)
      {
        throw new ArgumentNullException("containerInfo");
      }

      if(containerInfo.MainMutex == null)
      {
        throw new ArgumentNullException("containerInfo.MainMutex");
      }

      if(containerInfo.FileMapping == IntPtr.Zero)
      {
        throw new ArgumentException("containerInfo.FileMapping");
      }

      if(containerInfo.MainView == IntPtr.Zero)
      {
        throw new ArgumentException("containerInfo.MainView");
      }

      if(containerInfo.ContainerSize < 1)
      {
        throw new ArgumentOutOfRangeException("containerInfo.ContainerSize");
      }

      this.containerInfo = containerInfo;

      this.isDisposed = false;
      
      CurrentDeviceInformationHandler.LogMessage(TraceLevel.Info, "container size = {0}", this.containerInfo.ContainerSize);
    }

    #endregion Constructor
  }

  #endregion
}
