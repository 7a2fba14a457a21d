// Stands in for the native transform host's "remove personal data" step: it creates the COM class by
// its type name and calls it through SYRITROInterface in the host's order.
using System;
using System.Linq;
using SYRITRO;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: SYRITROHost <source> <output> <code> [code...]   (codes: 1000s EXIF, 2000s XMP DC, 3000s XMP PDF, 4000s Photoshop, 5000s XMP basic, 6000s document)");
            return 2;
        }

        var transform = (SYRITROInterface)Activator.CreateInstance(Type.GetType("SYRITRO.SYRITROService, SYRITRO", true));
        bool ok = transform.InitLicense()
            && transform.SetSourceFile(args[0]);
        if (ok)
        {
            transform.SetRemoveOption(args.Skip(2).Select(int.Parse).ToArray());
            ok = transform.Transform(args[1]);
        }

        if (!ok)
        {
            Console.Error.WriteLine("error {0}: {1}", transform.GetErrorCode(), transform.GetErrorDescription());
            return 1;
        }

        Console.WriteLine(args[1]);
        return 0;
    }
}
