// Stands in for the native transform host's "convert photos" step: it creates the COM class by its
// type name and calls it through IXVOTIAInterface in the host's order.
using System;
using IXVOTIA;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: IXVOTIAHost <source> <format 0-8: BMP GIF JPEG JPEG2000 PNG PSD TIFF WEBP SVG> <output>");
            return 2;
        }

        var transform = (IXVOTIAInterface)Activator.CreateInstance(Type.GetType("IXVOTIA.IXVOTIAService, IXVOTIA", true));
        bool ok = transform.InitLicense()
            && transform.SetSourceFile(args[0]);
        if (ok)
        {
            transform.SetImageOption(int.Parse(args[1]));
            ok = transform.Transform(args[2]);
        }

        if (!ok)
        {
            Console.Error.WriteLine("error {0}: {1}", transform.GetErrorCode(), transform.GetErrorDescription());
            return 1;
        }

        Console.WriteLine(args[2]);
        return 0;
    }
}
