using GALRALIX.IO;
using GALRALIX.X3E;
using Xunit;

public class CommandLineTests
{
	[Fact]
	public void ProgramSwitchesParseByLongAndShortName()
	{
		// Long (--wait) and short (-p) names both work, a quoted value keeps its space, and every
		// non-switch token is collected as an argument, in order.
		var args = Program.CreateCmdLineParser().Parse("X3Editor2.exe --wait:3 -p:\"My game\" --plugin:TextViewer notes.txt /tmp/x.txt");
		Assert.Equal(3, args.switches["wait"].GetAsInt());
		Assert.Equal("My game", args.switches["profile"].value);
		Assert.Equal("TextViewer", args.switches.Find("plugin").value);
		// A switch that was not given indexes to null rather than throwing.
		Assert.Null(args.switches["help"]);
		Assert.Equal(new[] { "notes.txt", "/tmp/x.txt" }, args.arguments);
	}

	[Fact]
	public void BadSwitchesAreRejected()
	{
		var parser = Program.CreateCmdLineParser();
		Assert.Equal("Unknown switch 'bogus'.", Assert.Throws<CommandLineException>(() => parser.Parse("x --bogus")).Message);
		Assert.Throws<CommandLineException>(() => parser.Parse("x --wait:soon"));
		Assert.Throws<CommandLineException>(() => parser.Parse("x --uninstall:1"));
	}

	[Fact]
	public void HelpListsTheSwitches()
	{
		var parser = Program.CreateCmdLineParser();
		Assert.NotNull(parser.Parse("x -?").switches["help"]);
		var usage = parser.GetSwitchDescription();
		Assert.Contains("-p:{text}\t--profile:", usage);
		Assert.Contains("--wait:{seconds}", usage);
	}
}
