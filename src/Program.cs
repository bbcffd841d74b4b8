/*
 * Lists, adds and deletes programs run at logon through the registry Run keys, driven by
 * command-line arguments. ReadStartup gathers entries from both the local machine and current user
 * keys. Main either prints those entries, builds a new one, or marks matching ones for deletion,
 * with each change applied through ApplyRegistryChange.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace delayedExec
{
    static class Program
    {
        /// <summary>
        /// Machine-wide entries get a null User and current-user entries the current user's name,
        /// so a machine value prints as "all users".
        /// </summary>
        static List<CommandInfo> ReadStartup()
        {
            List<CommandInfo> items = new List<CommandInfo>();
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
                using (RegistryKey runNode = root.OpenSubKey(CommandInfo.StartupRegistryPath))
                    if (runNode != null)
                        foreach (string title in runNode.GetValueNames())
                        {
                            CommandInfo item = CommandInfo.FromRegistry(runNode, title, root == Registry.LocalMachine ? null : Environment.UserName);
                            // Values for which FromRegistry returns null are left out of the list.
                            if (item != null)
                                items.Add(item);
                        }
            return items;
        }

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                foreach (CommandInfo item in ReadStartup())
                    Console.WriteLine("{0}\t{1}\t{2}\t{3}", item.Title, item.User ?? "all users", item.Command, item.Arguments);
            }
            else if (args[0] == "add" && (args.Length == 3 || args.Length == 4 && args[3] == "all"))
            {
                CommandInfo item = new CommandInfo();
                item.Title = args[1];
                item.Command = args[2];
                // Three arguments give the current user; a fourth "all" gives null, which writes
                // the machine-wide entry.
                item.User = args.Length == 3 ? Environment.UserName : null;
                item.RegistryAction = ChangeAction.Add;
                item.ApplyRegistryChange();
            }
            else if (args[0] == "delete" && args.Length == 2)
            {
                // Every entry with the title is deleted, in both keys, and a title with no entry
                // does nothing.
                foreach (CommandInfo item in ReadStartup())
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
