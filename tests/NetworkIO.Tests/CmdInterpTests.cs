using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// The command interpreter run on typed input. The interpreter is one per process, so each test
/// registers its own level name.
/// </summary>
[Collection("Console")]
public class CmdInterpTests
{
    private static Interp Interp
    {
        get { return Singleton<Interp>.Instance; }
    }

    internal static string Type(string input, string[] args = null)
    {
        var output = new StringWriter();
        var consoleOut = Console.Out;
        var consoleIn = Console.In;
        Console.SetOut(output);
        Console.SetIn(new StringReader(input));
        try
        {
            Interp.SetWriter(output);
            Interp.RootPrompt = "Root";
            Interp.CmdInterpLoop(args, "-B");
        }
        finally
        {
            Console.SetOut(consoleOut);
            Console.SetIn(consoleIn);
        }
        return output.ToString();
    }

    [Fact]
    public void LevelCommandRunsFromTypedInput()
    {
        Interp.FindOrAddLevel("RunLevel", "Test level").AddCmd(new Cmd("ECho", "Prints its text.",
            args => Console.WriteLine(args.GetValueForArgument("text", out string text) ? "said " + text : "nothing"),
            new MandatoryArgument("text", "Text to print.")));

        string output = Type("runlevel\nec 'hello world'\n..\nRUNLEVEL ECHO again\n");

        Assert.Contains("Root>RunLevel>said hello world", output);
        Assert.Contains("Root>said again", output);
    }

    [Fact]
    public void MissingArgumentPrintsUsageAndTheLoopGoesOn()
    {
        Interp.FindOrAddLevel("MissLevel", "Test level").AddCmd(new Cmd("Need", "Needs a value.",
            args => Console.WriteLine("ran"), new MandatoryArgument("value", "The value.")));

        string output = Type("MissLevel Need\nMissLevel Nonesuch\nMissLevel Need 1\n");

        Assert.Contains("Missing argument <value>", output);
        Assert.Contains("Usage: Need <value>", output);
        Assert.Contains("Unknown command 'Nonesuch'", output);
        Assert.EndsWith("ran" + Environment.NewLine + "Root>", output);
    }

    [Fact]
    public void CapitalsMarkTheShortestAbbreviation()
    {
        Interp.FindOrAddLevel("AbbLevel", "Test level")
            .AddCmd(new Cmd("Machines", "", () => Console.WriteLine("machines")))
            .AddCmd(new Cmd("MAsters", "", () => Console.WriteLine("masters")))
            .AddCmd(new Cmd("STArt", "", () => Console.WriteLine("start")));

        string output = Type("AbbLevel m\nAbbLevel ma\nAbbLevel mac\nAbbLevel st\nAbbLevel sta\n");

        Assert.Equal(new[] { "machines", "masters", "machines", "Unknown command 'st'; type ? for the commands.", "start" },
            output.Replace("Root>", "").Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
    }

    [Fact]
    public void SwitchesAndPositionalArgumentsAreRead()
    {
        Interp.FindOrAddLevel("SwLevel", "Test level").AddCmd(new Cmd("List", "Lists.",
            args => Console.WriteLine("v={0} n={1} a={2} opt={3}", args.ArgumentIsPresent("verbose"),
                args.GetValueForArgument("name", out string name) ? name : "-", args.ArgumentIsPresent("all"),
                args.GetValueForArgument("filter", out string filter) ? filter : "-"),
            new OptionalArgument("filter", "Filter."),
            new SwitchArgument('v', "verbose", "Verbose."),
            new SwitchArgument('a', "all", "All."),
            new SwitchValueArgument('n', "name", "Name {0}.", "in quotes")));

        string output = Type("SwLevel List x -n 'My Func' -va y\nSwLevel List -n\nSwLevel List -q\nSwLevel List ?\n");

        Assert.Contains("v=True n=My Func a=True opt=x y", output);
        Assert.Contains("Switch -n needs a value", output);
        Assert.Contains("Unknown switch -q", output);
        Assert.Contains("[-n <name>]              Name in quotes.", output);
        Assert.DoesNotContain("v=False", output);
    }

    [Fact]
    public void EnumValueOutsideTheEnumIsRejected()
    {
        Interp.FindOrAddLevel("EnumLevel", "Test level").AddCmd(new Cmd("Colour", "Sets a colour.",
            args => Console.WriteLine(args.GetEnumValueForArgument("colour", out ConsoleColor c) ? c.ToString() : "invalid"),
            new MandatoryArgument("colour", "A colour.")));

        string output = Type("EnumLevel Colour dARKred\nEnumLevel Colour purple\n");

        Assert.Contains("DarkRed", output);
        Assert.Contains("invalid", output);
    }

    [Fact]
    public void TokenReadingHandlerGetsTheRestOfTheLine()
    {
        Interp.FindOrAddLevel("TokLevel", "Test level").AddCmd(new Cmd("Say", "Says.", () =>
        {
            int count = Interp.GetInt();
            Console.WriteLine("{0}:{1}:{2}", count, Interp.RestOfLine(), Interp.EndOfLine());
        }));

        Assert.Contains("3:\"two  words\" left:True", Type("TokLevel Say 3 \"two  words\" left\n"));
    }

    [Fact]
    public void BatchSwitchRunsTheFileFirst()
    {
        Interp.FindOrAddLevel("BatchLevel", "Test level").AddCmd(new Cmd("Go", "", () => Console.WriteLine("went")));
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "BatchLevel Go\n");
        try
        {
            Assert.Contains("Root>BatchLevel Go" + Environment.NewLine + "went", Type("", new[] { "app.exe", "-B", file }));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void PrintInBlocksStopsWhenAsked()
    {
        var output = new StringWriter();
        var consoleOut = Console.Out;
        var consoleIn = Console.In;
        Console.SetOut(output);
        Console.SetIn(new StringReader("\nq\n"));
        try
        {
            new[] { 1, 2, 3, 4, 5 }.PrintInBlocks(i => Console.WriteLine("item" + i), 2);
        }
        finally
        {
            Console.SetOut(consoleOut);
            Console.SetIn(consoleIn);
        }

        Assert.Contains("item4", output.ToString());
        Assert.DoesNotContain("item5", output.ToString());
    }
}
