/*
 * Models one startup entry from the Windows Run registry key and writes pending changes back to
 * it. FromRegistry parses a registry string value into a command and its arguments. Callers then
 * set RegistryAction, and ApplyRegistryChange deletes or writes the value. User picks the hive:
 * null means the machine-wide key, and the current account's name means the per-user key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;


namespace delayedExec
{
    class CommandInfo
    {
        public const string StartupRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        public string Command;
        public string Arguments;
        public string Title;
        public string RegistryTitle;
        public string User; // null for all users
        public bool Disabled;
        public ChangeAction RegistryAction;


        /// <summary>
        /// Returns null for any value kind other than String, so expandable strings are rejected
        /// too. Both titles start as the value name.
        /// </summary>
        public static CommandInfo FromRegistry(RegistryKey runNode, string title, string user)
        {
            if (runNode.GetValueKind(title) != RegistryValueKind.String)
                return null;

            CommandInfo item = new CommandInfo();
            item.RegistryTitle = item.Title = title;
            item.User = user;

            string command = (string)runNode.GetValue(title), arguments = null;
            int argpos = command.ToLower().IndexOf(".exe");
            try
            {
                // When a quote directly follows the first ".exe", the index moves one place so the
                // closing quote stays with the command. If ".exe" ends the string, reading past it
                // throws, and the empty catch leaves the index unchanged.
                if (argpos >= 0 && command[argpos + 4] == '"')
                    argpos++;
            }
            catch { }

            // Splits only when text follows the first ".exe"; "C:\a.exe /min" gives command
            // "C:\a.exe" and arguments "/min". Without ".exe" the whole string stays the command.
            if (argpos >= 0 && argpos + 4 < command.Length)
            {
                arguments = command.Substring(argpos + 4).Trim();
                command = command.Remove(argpos + 4);
            }
            item.Command = command;
            item.Arguments = arguments;

            // Entries read from the registry always start enabled.
            item.Disabled = false;
            return item;
        }

        public void ApplyRegistryChange()
        {
            switch (RegistryAction)
            {
                case ChangeAction.None:
                    break;
                case ChangeAction.Delete:
                    // Deletes by RegistryTitle, the name the value was read under. A User naming
                    // any other account changes nothing.
                    if (User == null)
                    {
                        using (RegistryKey runNode = Registry.LocalMachine.OpenSubKey(StartupRegistryPath, true))
                            runNode.DeleteValue(RegistryTitle);
                    }
                    else if (User == Environment.UserName)
                    {
                        using (RegistryKey runNode = Registry.CurrentUser.OpenSubKey(StartupRegistryPath, true))
                            runNode.DeleteValue(RegistryTitle);
                    }
                    break;
                case ChangeAction.Add:
                    // Command and arguments are joined back with one space and written under
                    // Title, which may differ from RegistryTitle. A User naming any other account
                    // writes nothing.
                    string value = this.Command;
                    if (Arguments != null)
                        value += " " + Arguments;

                    if (User == null)
                    {
                        using (RegistryKey runNode = Registry.LocalMachine.OpenSubKey(StartupRegistryPath, true))
                            runNode.SetValue(this.Title, value);
                    }
                    else if (User == Environment.UserName)
                    {
                        using (RegistryKey runNode = Registry.CurrentUser.OpenSubKey(StartupRegistryPath, true))
                            runNode.SetValue(this.Title, value);
                    }
                    break;
            }
        }
    }
}
