/*
 * Builds the shared SDK objects once and hands them out. The first call checks the key and
 * installs the logger and the tick provider. It then creates a Level1.SdkHandling and stores its
 * manager together with the SdkHandling itself. Later calls return the same instance and ignore
 * their arguments.
 */
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace CommonObjects.Level2
{
  internal static class Factory
  {
    internal static IndependentInterfaces GetIndependentInterfaces(string key,
                                                                   IJalnetiaLogger logger,
                                                                   IJalnetiaTickProvider tickProvider)
    {
      GenerateAndLinkObjects(key, logger, tickProvider);
      return independentInterfaces;
    }

    private static void GenerateAndLinkObjects(string key, IJalnetiaLogger logger, IJalnetiaTickProvider tickProvider)
    {
      lock (independentInterfacesLock)
      {
        // Once built, the key is not checked again and a new logger or tick provider is not
        // installed.
        if (independentInterfaces != null) return;
        Level1.KeyChecker.CheckKey(key);
        CommonObjects.Level0.Logger.SetLogger(logger);
        Level1.TickProvider.SetTickProvider(tickProvider);
        IndependentInterfaces newInterfaces = new IndependentInterfaces();
        Level1.SdkHandling sdkHandling = new Level1.SdkHandling();
        newInterfaces.JalnetiaManager = sdkHandling.ManagerGetObject();
        newInterfaces.SdkHandling = sdkHandling;
        // The field is assigned only after every step succeeds. If CheckKey throws, it stays null,
        // so a later call starts over.
        Factory.independentInterfaces = newInterfaces;
      }
    }

    private static IndependentInterfaces independentInterfaces = null;
    private static readonly object independentInterfacesLock = new object();
  }

  internal class IndependentInterfaces
  {
    internal IJalnetiaManager JalnetiaManager { get; set; }
    internal ISdkHandling SdkHandling { get; set; }
  }
}
