// Stands in for Microsoft Outlook's user interface (the host program), to run GalvaTia off Windows:
// it loads a mailbox into the Outlook object model stand-in, loads GalvaTia.AddinModule the way
// Outlook loads an add-in, and shows Outlook's windows. Not Microsoft code.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace OutlookHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono OutlookHost.exe <mailbox file>");
                return 2;
            }
            string path = Path.GetFullPath(args[0]);
            System.Windows.Forms.Application.EnableVisualStyles();
            // Outlook's events are posted to this context and delivered by the message loop.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Outlook reports an add-in's unhandled exception and carries on.
            System.Windows.Forms.Application.ThreadException += (sender, e) => Console.Error.WriteLine(e.Exception);

            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed-mailbox.xml");
            var outlook = Outlook.Application.Load(File.Exists(path) ? path : seed);

            // Outlook creates the add-in's module and calls IDTExtensibility2's methods on it.
            var module = new GalvaTia.AddinModule();
            module.OnConnection(outlook);
            var window = new ExplorerWindow(outlook, module);
            AddinExpress.OL.ADXOlFormsManager.RegionHost = window;
            module.OnStartupComplete();

            System.Windows.Forms.Application.Run(window);

            module.OnBeginShutdown();
            outlook.Save(path);
            return 0;
        }
    }
}
