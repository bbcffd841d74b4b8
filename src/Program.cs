using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace delayedExec
{
    static class Program
    {
        static void ReadStartup(RegistryKey root, string user, List<CommandInfo> items)
        {
            using (RegistryKey runNode = root.OpenSubKey(CommandInfo.StartupRegistryPath))
            {
                if (runNode == null)
                    return;
                foreach (string title in runNode.GetValueNames())
                {
                    CommandInfo item = CommandInfo.FromRegistry(runNode, title, user);
                    if (item != null)
                        items.Add(item);
                }
            }
        }

        public static void Main(string[] args)
        {
            List<CommandInfo> items = new List<CommandInfo>();
            ReadStartup(Registry.LocalMachine, null, items);
            ReadStartup(Registry.CurrentUser, Environment.UserName, items);

            if (args.Length == 0)
            {
                foreach (CommandInfo item in items)
                    Console.WriteLine("{0}\t{1}\t{2}\t{3}", item.Title, item.User ?? "all users", item.Command, item.Arguments);
            }
            else if (args[0] == "add" && (args.Length == 3 || args.Length == 4 && args[3] == "all"))
            {
                CommandInfo item = new CommandInfo();
                item.Title = args[1];
                item.Command = args[2];
                item.User = args.Length == 3 ? Environment.UserName : null;
                item.RegistryAction = ChangeAction.Add;
                item.ApplyRegistryChange();
            }
            else if (args[0] == "delete" && args.Length == 2)
            {
                foreach (CommandInfo item in items)
                    if (item.Title == args[1])
                    {
                        item.RegistryAction = ChangeAction.Delete;
                        item.ApplyRegistryChange();
                    }
            }
            else
                Console.WriteLine("usage: delayedExec                          list the startup commands\n" +
                                  "       delayedExec add TITLE \"COMMAND\" [all]  add one for you, or for all users\n" +
                                  "       delayedExec delete TITLE             delete the entries of TITLE");
        }
    }
}
