// Stand-in for the cell-position web service that 132's GalrotroCellId.HttpPost calls: it takes the form
// "mc=..&mn=..&la=..&ci=.." posted with the x-vf-csl-* headers and answers as 132's ResponseParser reads it,
// "rcd=2000&lat=..&lon=..&rad=.." for a cell of its table, rcd=4030 (no data) for another cell, rcd=4000 for a
// missing field or header. Runs as `mono out/CellPositionService.exe [prefix]` until it is interrupted.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace CellPositionService
{
    public static class Program
    {
        public const string DefaultPrefix = "http://127.0.0.1:8098/loc/";

        public static int Main(string[] args)
        {
            string prefix = (args.Length > 0) ? args[0] : DefaultPrefix;
            Dictionary<string, string> cells = ReadCells(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CellPositionService.cells.txt"));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("CellPositionService: serving {0} ({1} cells)", prefix, cells.Count);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string answer;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    answer = Answer(cells, HttpUtility.ParseQueryString(reader.ReadToEnd()), context.Request.Headers);
                }
                Console.WriteLine("CellPositionService: {0}", answer);
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/x-www-form-urlencoded";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>The answer to one request: the position of the cell named by mc, mn, la and ci.</summary>
        public static string Answer(Dictionary<string, string> cells, NameValueCollection form, NameValueCollection headers)
        {
            string[] fields = { form["mc"], form["mn"], form["la"], form["ci"] };
            if (Array.Exists(fields, string.IsNullOrEmpty) || string.IsNullOrEmpty(headers["x-vf-csl-aup"]) || string.IsNullOrEmpty(headers["x-vf-csl-uid"]))
            {
                return "rcd=4000&";
            }

            string position;
            return cells.TryGetValue(string.Join(" ", fields).ToUpperInvariant(), out position) ? "rcd=2000&" + position : "rcd=4030&";
        }

        private static Dictionary<string, string> ReadCells(string path)
        {
            var cells = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 7 && !line.StartsWith("#"))
                {
                    cells[string.Join(" ", f, 0, 4).ToUpperInvariant()] = string.Format(CultureInfo.InvariantCulture, "lat={0:0.000000}&lon={1:0.000000}&rad={2:0.0}",
                        double.Parse(f[4], CultureInfo.InvariantCulture), double.Parse(f[5], CultureInfo.InvariantCulture), double.Parse(f[6], CultureInfo.InvariantCulture));
                }
            }
            return cells;
        }
    }
}
