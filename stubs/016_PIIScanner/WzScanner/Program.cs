// Stand-in for the external PII scanner WzScanner.exe that the PII scanner runs as
// "WzScanner.exe /scan <xml>". It reads the scan XML, looks through the files copied to the
// "source" folder beside it for personal data (e-mail addresses, US social security numbers,
// payment card numbers that pass the Luhn check) and copies each file with a hit to the "dest"
// folder beside the XML, keeping its path below "source". The scanner reads "dest" back.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WzScanner
{
    internal static class Program
    {
        private static readonly Regex Email = new Regex(@"[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}");
        private static readonly Regex Ssn = new Regex(@"\b\d{3}-\d{2}-\d{4}\b");
        private static readonly Regex Card = new Regex(@"\b(?:\d[ -]?){12,18}\d\b");

        public static int Main(string[] args)
        {
            if (args.Length != 2 || !args[0].Equals("/scan", StringComparison.OrdinalIgnoreCase) || !File.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: WzScanner.exe /scan <scan xml>");
                return 1;
            }

            string xmlPath = Path.GetFullPath(args[1]);
            XElement scan = XDocument.Load(xmlPath).Root;
            string scanFolder = Path.GetDirectoryName(xmlPath);
            string source = Path.Combine(scanFolder, "source");
            string dest = Path.Combine(scanFolder, "dest");

            int found = 0;
            string[] files = Directory.Exists(source) ? Directory.GetFiles(source, "*", SearchOption.AllDirectories) : new string[0];
            foreach (string file in files)
            {
                if (HasPersonalData(File.ReadAllText(file, Encoding.GetEncoding(28591))))
                {
                    string target = Path.Combine(dest, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, '/', '\\'));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                    found++;
                }
            }

            Console.WriteLine("{0}: {1} of {2} files hold personal data", (string)scan.Element("ScannerName"), found, files.Length);
            return 0;
        }

        private static bool HasPersonalData(string text)
        {
            return Email.IsMatch(text) || Ssn.IsMatch(text) || Card.Matches(text).Cast<Match>().Any(m => PassesLuhn(m.Value));
        }

        private static bool PassesLuhn(string number)
        {
            int[] digits = number.Where(char.IsDigit).Select(c => c - '0').Reverse().ToArray();
            int sum = digits.Select((d, i) => i % 2 == 1 ? (d * 2 > 9 ? d * 2 - 9 : d * 2) : d).Sum();
            return digits.Length >= 13 && sum % 10 == 0;
        }
    }
}
