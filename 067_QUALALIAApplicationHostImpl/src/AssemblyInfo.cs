using System;
using System.IO;
using System.Reflection;
using QUALALIA.ApplicationHost.Impl;

//
//General Information about an assembly is controlled through the following
//set of attributes. Change these attribute values to modify the information
//associated with an assembly.
//
[assembly: AssemblyTitle("Galrotro ApplicationHost.Impl")]
#if OPCO
[assembly: AssemblyDescription("Galrotro ApplicationHost.Impl OPCO "+Version.VsVersion+" "+Version.VsSubVersion)]
#else
[assembly: AssemblyDescription("Galrotro ApplicationHost.Impl TST "+Version.VsVersion+" "+Version.VsSubVersion)]
#endif
[assembly: AssemblyConfiguration("")]

public class AssemblyInfo
{
	private readonly Type myType;

	public AssemblyInfo()
	{
		myType = typeof(UserInterface);
	}

	public string CodeBase
	{
		get
		{
			return myType.Assembly.CodeBase;
		}
	}

	public string Copyright
	{
		get
		{
			Type type = typeof(AssemblyCopyrightAttribute);
			object [] o = myType.Assembly.GetCustomAttributes(type, false);

			AssemblyCopyrightAttribute aca = (AssemblyCopyrightAttribute) o[0];

			return aca.Copyright;
		}
	}

	public string Company
	{
		get
		{
			Type type = typeof(AssemblyCompanyAttribute);
			object [] o = myType.Assembly.GetCustomAttributes(type, false);

			AssemblyCompanyAttribute aca = (AssemblyCompanyAttribute) o[0];

			return aca.Company;
		}
	}

	public string Version
	{
		get
		{
			return myType.Assembly.GetName().Version.ToString();
		}
	}

	public string ModificationDate
	{
		get
		{          
			string localPath=CodeBase.Substring(8);

			FileInfo fi = new FileInfo(localPath);

			return fi.LastWriteTime.ToString();
		}
	}

	public override string ToString()
	{
		try
		{
			return "V=" + Version + ";ModDate=" + ModificationDate + " " + CodeBase;
		}
		catch (Exception e)
		{
			return e.ToString();
		}
	}
}
