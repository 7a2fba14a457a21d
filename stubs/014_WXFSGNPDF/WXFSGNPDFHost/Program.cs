// Stands in for the native transform host's "sign PDF" step: it creates the COM class by its type
// name and calls it through WXFSGNPDFInterface in the host's order, signing with a .pfx file.
using System;
using WXFSGNPDF;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: WXFSGNPDFHost <pdf> <certificate.pfx> <pfx password> [reason] [location]");
            return 2;
        }

        var transform = (WXFSGNPDFInterface)Activator.CreateInstance(Type.GetType("WXFSGNPDF.WXFSGNPDFService, WXFSGNPDF", true));
        bool ok = transform.InitLicense()
            && transform.CheckCertificateExists(false, args[1], null, null, null)
            && transform.VerfiyPassword(args[1], args[2]);
        if (ok)
        {
            transform.SetCertFile(args[1], null, null, null, false);
            ok = transform.IsFileValid(args[0])
                && transform.SetSourceFile(IntPtr.Zero, args[0])
                && transform.Transform(args[2], args.Length > 3 ? args[3] : string.Empty, args.Length > 4 ? args[4] : string.Empty);
        }

        if (!ok)
        {
            Console.Error.WriteLine("error {0}: {1}", transform.GetErrorCode(), transform.GetErrorDescription());
            return 1;
        }

        Console.WriteLine(transform.IsFileSkiped() ? "skipped " + args[0] : "signed " + args[0]);
        return 0;
    }
}
