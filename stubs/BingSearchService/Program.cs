// Stand-in for the search web service: serves SearchServer until killed (see SearchServer.cs).
using System;
using System.Threading;

namespace BingSearchService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : SearchServer.DefaultPrefix;
            using (new SearchServer(prefix))
            {
                Console.WriteLine("Search service stand-in on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
