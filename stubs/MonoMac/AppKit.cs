// Plain stand-in for the macOS AppKit bindings (a host API that cannot be had here). The program calls
// these members only on macOS; here they list no printers and print nothing.
using MonoMac.CoreGraphics;

namespace MonoMac.AppKit
{
    public class NSApplication
    {
        public static void Init()
        {
        }
    }

    public class NSPrinter
    {
        public static string[] PrinterNames => [];

        public static NSPrinter PrinterWithName(string name) => new();
    }

    public class NSPrintInfo
    {
        public static NSPrintInfo SharedPrintInfo { get; } = new();

        public NSPrinter Printer { get; set; }
    }

    public class NSView
    {
    }

    public class NSImage
    {
        public NSImage(string path)
        {
        }
    }

    public class NSImageView : NSView
    {
        public NSImageView(CGRect frame)
        {
        }

        public NSImage Image { get; set; }
    }

    public class NSPrintOperation
    {
        public bool ShowsPrintPanel { get; set; }
        public bool ShowsProgressPanel { get; set; }

        public static NSPrintOperation FromView(NSView view, NSPrintInfo printInfo) => new();

        public bool RunOperation() => false;
    }
}

namespace MonoMac.CoreGraphics
{
    public struct CGRect
    {
        public CGRect(double x, double y, double width, double height)
        {
        }
    }
}
