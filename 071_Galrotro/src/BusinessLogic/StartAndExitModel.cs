/*
 * Exposes the user's start mode, exit mode and ask-before-closing choice as properties that read
 * and write the shared settings profile directly, so the model keeps no values of its own. One
 * instance is created lazily under a lock and then reused.
 */
namespace Galrotro.BusinessLogic
{
	using Galrotro.Core.Contracts;
	using Galrotro.DataAccessor;
	using Galrotro.Base.Contracts;
	using Galrotro.Data;

	/// <summary>
	/// User options regarding qualalia start and exit
	/// </summary>
	internal class StartAndExitModel : IStartAndExitModel
	{
		private static readonly object singletonLock = new object();
		private static StartAndExitModel instance = null;

		private IGuiVisible visible;

		/// <summary>
		/// Once the instance exists, the visibles passed on later calls are ignored and only the
		/// first caller's collection counts.
		/// </summary>
		internal static StartAndExitModel GetInstance(IGuiVisibles visibles)
		{
			lock (singletonLock)
			{
				if (instance == null)
				{
					instance = new StartAndExitModel(visibles);
				}
			}

			return instance;
		}

		private StartAndExitModel(IGuiVisibles visibles)
		{
			if (visibles != null)
			{
				this.visible = visibles["StartAndExitPlugOptions"];
			}
		}

		public QualaliaExitMode ExitMode
		{
			get
			{
				// Profile.Gui must be a CommonGuiSettings here, otherwise the cast throws
				// InvalidCastException.
				return ((Galrotro.Platform.OPCO.CommonGuiSettings)MisaliaSettings.Profile.Gui).Exit;
			}

			set
			{
				((Galrotro.Platform.OPCO.CommonGuiSettings)MisaliaSettings.Profile.Gui).Exit = value;
			}
		}

		public L0QualaliaStartMode StartMode
		{
			get
			{
				return ((Galrotro.Platform.OPCO.CommonGuiSettings)MisaliaSettings.Profile.Gui).Start;
			}

			set
			{
				((Galrotro.Platform.OPCO.CommonGuiSettings)MisaliaSettings.Profile.Gui).Start = value;
			}
		}

		public bool AskBeforeClosing
		{
			get
			{
				return MisaliaSettings.Profile.Notification.AskBeforeExitingMobileConnection;
			}

			set
			{
				MisaliaSettings.Profile.Notification.AskBeforeExitingMobileConnection = value;
			}
		}
	}
}
