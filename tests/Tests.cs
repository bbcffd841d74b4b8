/*
 * Runs the tool against the real Run keys of the current user and local machine, so tests use only
 * the value names dxA, dxB and dxNew, which Dispose removes from both keys after every test. Main
 * swaps Console.Out for a string writer so a test can read what Program.Main printed.
 */
using System;
using System.IO;
using delayedExec;
using Microsoft.Win32;
using Xunit;

public class Tests : IDisposable
{
    static RegistryKey Run(RegistryKey root) => root.OpenSubKey(CommandInfo.StartupRegistryPath, true);
    // Opened anew at each use: Mono's registry drops a key for every handle on it when the program closes one.
    static RegistryKey User => Run(Registry.CurrentUser);
    static RegistryKey All => Run(Registry.LocalMachine);

    public void Dispose()
    {
        foreach (string name in new[] { "dxA", "dxB", "dxNew" })
        {
            // The false argument lets a name that was never written pass without an exception.
            User.DeleteValue(name, false);
            All.DeleteValue(name, false);
        }
    }

    static string Main(params string[] args)
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Program.Main(args);
        return output.ToString();
    }

    [Fact]
    public void ListSplitsCommandAndSkipsExpandString()
    {
        // A quoted path containing a space is split off as the command, leaving "/min" as the
        // arguments.
        User.SetValue("dxA", "\"C:\\Program Files\\a.exe\" /min");
        // An expand-string value must not appear in the listing.
        User.SetValue("dxB", "C:\\b.exe", RegistryValueKind.ExpandString);
        string listing = Main();
        Assert.Contains("dxA\t" + Environment.UserName + "\t\"C:\\Program Files\\a.exe\"\t/min", listing);
        Assert.DoesNotContain("dxB", listing);
    }

    [Fact]
    public void AddWritesForTheCurrentUser()
    {
        Main("add", "dxA", "C:\\a.exe /min");
        Assert.Equal("C:\\a.exe /min", User.GetValue("dxA"));
        Assert.Null(All.GetValue("dxA"));
    }

    [Fact]
    public void DeleteRemovesTheEntryOnce()
    {
        User.SetValue("dxA", "C:\\a.exe");
        // A delete naming another user leaves the current user's value in place.
        new CommandInfo { RegistryTitle = "dxA", User = "someone else", RegistryAction = ChangeAction.Delete }.ApplyRegistryChange();
        Assert.NotNull(User.GetValue("dxA"));
        Main("delete", "dxA");
        Assert.Null(User.GetValue("dxA"));
        // A second delete finds no entry and must finish without throwing.
        Main("delete", "dxA");
    }

    [Fact]
    public void FromRegistryKeepsCommandWholeWithoutArguments()
    {
        User.SetValue("dxA", "C:\\a.exe");
        User.SetValue("dxB", "cmd /c start");
        // A bare path and an unquoted command with spaces both stay whole as the command, with
        // Arguments null.
        CommandInfo exe = CommandInfo.FromRegistry(User, "dxA", null), plain = CommandInfo.FromRegistry(User, "dxB", null);
        Assert.Equal("C:\\a.exe", exe.Command);
        Assert.Null(exe.Arguments);
        Assert.Equal("cmd /c start", plain.Command);
        Assert.Null(plain.Arguments);
    }

    [Fact]
    public void AddWritesAllUsersKeyAndSkipsOtherUsers()
    {
        // A null User writes to the machine key, joining command and arguments with a space, while
        // a different user's name writes to neither key.
        new CommandInfo { Title = "dxA", Command = "C:\\a.exe", Arguments = "/min", RegistryAction = ChangeAction.Add }.ApplyRegistryChange();
        new CommandInfo { Title = "dxB", Command = "C:\\b.exe", User = "someone else", RegistryAction = ChangeAction.Add }.ApplyRegistryChange();
        Assert.Equal("C:\\a.exe /min", All.GetValue("dxA"));
        Assert.Null(All.GetValue("dxB"));
        Assert.Null(User.GetValue("dxB"));
    }

    [Fact]
    public void RenamedEntryIsDeletedUnderOldNameAndAddedUnderNew()
    {
        User.SetValue("dxA", "C:\\a.exe /min");
        CommandInfo item = CommandInfo.FromRegistry(User, "dxA", Environment.UserName);
        item.Title = "dxNew";
        // Delete removes the value under the name read from the registry even after Title changes,
        // while Add writes under the new Title.
        item.RegistryAction = ChangeAction.Delete;
        item.ApplyRegistryChange();
        item.RegistryAction = ChangeAction.Add;
        item.ApplyRegistryChange();
        Assert.Null(User.GetValue("dxA"));
        Assert.Equal("C:\\a.exe /min", User.GetValue("dxNew"));
    }
}
