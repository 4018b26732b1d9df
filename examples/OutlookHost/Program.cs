// Plays Outlook for one add-in: "mono OutlookHost.exe solbeTix" loads solbeTix.dll from beside it,
// starts it as the VSTO runtime does and reads what a user does from standard input, one command a
// line (see README.md). After each command it prints what changed in Outlook. Commands run on the
// UI thread inside a WinForms message loop; while a modal dialog is open they go to its loop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OfficeStandIn;
using Application = System.Windows.Forms.Application;

namespace OutlookHost
{
    internal static class Program
    {
        private static readonly System.Collections.Generic.Dictionary<int, string> s_seen = new System.Collections.Generic.Dictionary<int, string>();
        private static OutlookApplication s_outlook = new OutlookApplication();
        private static AddInRunner s_runner;
        private static Assembly s_addIn;
        private static Control s_ui;
        private static int s_iRunning;

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono OutlookHost.exe <add-in, e.g. solbeTix>  (commands on standard input)");
                return 2;
            }
            s_addIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[0] + ".dll"));
            s_ui = new Control();
            s_ui.CreateControl();
            new Thread(ReadCommands) { IsBackground = true }.Start();
            Application.Run();
            return 0;
        }

        private static void ReadCommands()
        {
            Post("start");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Post(line);
                if (line == "quit") return;
            }
            Post("quit");
        }

        /// <summary>Hands the command to the UI thread; the next one follows when all are done or a
        /// modal dialog waits for the user.</summary>
        private static void Post(string line)
        {
            s_ui.BeginInvoke(new MethodInvoker(() => Execute(line)));
            if (line == "quit") return;
            while (!(bool)s_ui.Invoke(new Func<bool>(Ready)))
                Thread.Sleep(100);
        }

        private static bool Ready()
        {
            if (s_iRunning == 0) return true;
            Form dialog = Dialogs.Active();
            if (dialog != null) Console.WriteLine("  dialog open: \"" + dialog.Text + "\"");
            return dialog != null;
        }

        private static void Execute(string line)
        {
            s_iRunning++;
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
            }
            catch (System.Exception e)
            {
                if (e is TargetInvocationException) e = e.InnerException;
                Console.WriteLine("  error: " + e.GetType().Name + ": " + e.Message);
            }
            // Let background workers report back before looking at Outlook.
            for (int i = 0; i < 25; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Report();
            s_iRunning--;
            if (line == "quit") Application.ExitThread();
        }

        private static void Run(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            object window = s_outlook.ActiveWindow();
            switch (verb)
            {
                case "start":
                    s_runner = AddInRunner.Start(s_outlook, s_addIn);
                    break;
                case "explorer":
                    s_outlook.OpenExplorer(null);
                    break;
                case "folder":
                    s_outlook.ActiveExplorer().CurrentFolder = Folder(rest);
                    break;
                case "mail":
                    ((MailItem)s_outlook.CreateItem(OlItemType.olMailItem)).Display(false);
                    break;
                case "receive":
                    bool voice = rest.StartsWith("voice ");
                    string[] f = (voice ? rest.Substring(6) : rest).Split('|');
                    s_outlook.ReceiveMail(f[0], f.Length > 1 ? f[1] : "", f.Length > 2 ? f[2] : "", f.Length > 3 ? f[3] : "", voice);
                    break;
                case "contact":
                    OutlookContactItem contact = (OutlookContactItem)s_outlook.CreateItem(OlItemType.olContactItem);
                    foreach (string pair in rest.Split('|'))
                        Set(contact, pair);
                    contact.Save();
                    break;
                case "open":
                    Item(rest).Display(false);
                    break;
                case "select":
                    OutlookItem item = Item(rest);
                    OutlookExplorer explorer = (OutlookExplorer)s_outlook.ActiveExplorer();
                    explorer.CurrentFolder = item.Folder;
                    explorer.Select(item);
                    break;
                case "set":
                    Set(((Inspector)window).CurrentItem, rest);
                    break;
                case "checknames":
                    Console.WriteLine("  names resolved: " + ((OutlookItem)((Inspector)window).CurrentItem).CheckNames());
                    break;
                case "send":
                    OutlookMailItem mail = (OutlookMailItem)((Inspector)window).CurrentItem;
                    if (mail.Recipients.Cast<Recipient>().Any(r => !r.Resolved) && !mail.CheckNames())
                        Console.WriteLine("  not all names resolved");
                    else
                        mail.Send();
                    break;
                case "ribbon":
                    Print(s_runner.Describe(window));
                    break;
                case "press":
                    Print(s_runner.Press(window, rest));
                    break;
                case "activate":
                    if (rest == "explorer") s_outlook.ActiveExplorer().Activate(); else Item(rest).Inspector.Activate();
                    break;
                case "close":
                    if (window is Explorer) ((Explorer)window).Close(); else ((Inspector)window).Close(OlInspectorClose.olDiscard);
                    break;
                case "dialog":
                    Dialog(rest);
                    break;
                case "items":
                    foreach (OutlookItem i in s_outlook.AllItems) Console.WriteLine("  " + i.Describe().Replace("\n", "\n  "));
                    break;
                case "quit":
                    s_runner.Shutdown();
                    break;
                default:
                    throw new ArgumentException("unknown command " + verb);
            }
        }

        private static void Dialog(string rest)
        {
            Form dialog = Dialogs.Active();
            if (dialog == null) throw new InvalidOperationException("no dialog is open");
            string[] words = rest.Split(new[] { ' ' }, 3);
            if (words[0] == "set") Dialogs.Set(dialog, words[1], words.Length > 2 ? words[2] : "");
            else if (words[0] == "click") Dialogs.Click(dialog, rest.Substring(6));
            else Print(Dialogs.Describe(dialog));
        }

        private static MAPIFolder Folder(string name)
        {
            MAPIFolder store = s_outlook.Session.Folders[1];
            return store.Folders.Cast<MAPIFolder>().First(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static OutlookItem Item(string number)
        {
            OutlookItem item = s_outlook.FindItem(int.Parse(number.TrimStart('#')));
            if (item == null) throw new ArgumentException("no item " + number);
            return item;
        }

        /// <summary>"Property=value" on an item, as the user types it into the item's window.</summary>
        private static void Set(object item, string pair)
        {
            int eq = pair.IndexOf('=');
            PropertyInfo p = item.GetType().GetProperty(pair.Substring(0, eq).Trim());
            p.SetValue(item, Convert.ChangeType(pair.Substring(eq + 1).Trim(), p.PropertyType), null);
        }

        private static void Print(System.Collections.Generic.IEnumerable<string> lines)
        {
            foreach (string line in lines) Console.WriteLine("  " + line);
        }

        private static void Report()
        {
            foreach (string line in s_outlook.TakeJournal().Distinct())
                Console.WriteLine("  " + line);
            foreach (OutlookItem item in s_outlook.AllItems)
            {
                string now = item.Describe();
                string before;
                s_seen.TryGetValue(item.Number, out before);
                if (now == before) continue;
                Console.WriteLine((before == null ? "  new " : "  changed ") + now.Replace("\n", "\n  "));
                s_seen[item.Number] = now;
            }
        }
    }
}
