/*
 * Runs the program end to end by invoking its entry point through reflection, then checks the exit
 * code and what each command leaves behind: a shortcut file of Name=Value lines, a replaced
 * System.AppUserModel.ID line, or a toast line on standard output. Each test works in its own
 * temporary folder, which is removed with its contents afterwards. One test calls ParametersParser
 * directly to check how tokens map to values.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Dalrotia.ToastNotifier.Tests
{
    /// <summary>
    /// Runs the program through its entry point in a temporary folder
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh folder, and Dispose
        /// deletes it recursively after the test.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static int Run(params string[] args)
        {
            // The array is wrapped in an object[] so that Invoke passes it as Main's single
            // string[] parameter; the boxed int result is Main's exit code.
            return (int)typeof(ParametersParser).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void CreateShortCutSavesTargetAndDescription()
        {
            string link = Path.Combine(folder, "Google Link.lnk");
            // The description holds a space and an '=', and the test expects it to be saved whole.
            Assert.Equal(0, Run("/CreateShortCut", "/TARGET={01C9ECB1}", "/PATH=" + link, "/DESCRIPTION=a b=c"));
            Assert.Equal(new[] { "TargetPath={01C9ECB1}", "Description=a b=c" }, File.ReadAllLines(link));
        }

        [Fact]
        public void SetAppIdReplacesTheIdAndKeepsOtherLines()
        {
            string link = Path.Combine(folder, "Toast.lnk");
            File.WriteAllLines(link, new[] { "TargetPath=t", "System.AppUserModel.ID=old", "Description=d" });
            Assert.Equal(0, Run("/SetAppID", "/PATH=" + link, "/AppID=new"));
            string[] lines = File.ReadAllLines(link);
            // WriteProperty drops the old ID line and appends the new one at the end, so the lines
            // are compared sorted.
            Assert.Equal(new[] { "Description=d", "System.AppUserModel.ID=new", "TargetPath=t" }, lines.OrderBy(line => line));
        }

        [Fact]
        public void SendMessageShowsTheToastText()
        {
            StringWriter output = new StringWriter();
            // The toast is written with Console.WriteLine, so redirecting Console.Out captures it,
            // and Trim removes the trailing line break.
            Console.SetOut(output);
            Assert.Equal(0, Run("/SendMessage", "/APPID=App", "/MESSAGE=<toast><visual><binding template=\"ToastText01\">bla</binding></visual></toast>"));
            Assert.Equal("App: bla", output.ToString().Trim());
        }

        /// <summary>
        /// In the first seven cases every option is present but one is out of order or renamed, and
        /// that option's error is expected; with no arguments or without /DESCRIPTION the general
        /// error is expected.
        /// </summary>
        [Theory]
        [InlineData(ParseError.CREATE_SHORTCUT_TARGET_ARGUMENT_MISSING, "/CreateShortCut", "/PATH=p", "/TARGET=t", "/DESCRIPTION=d")]
        [InlineData(ParseError.CREATE_SHORTCUT_PATH_ARGUMENT_MISSING, "/CreateShortCut", "/TARGET=t", "/DESCRIPTION=d", "/PATH=p")]
        [InlineData(ParseError.CREATE_SHORTCUT_DESCRIPTION_ARGUMENT_MISSING, "/CreateShortCut", "/TARGET=t", "/PATH=p", "/NAME=d")]
        [InlineData(ParseError.SET_APP_ID_APPID_ARGUMENT_MISSING, "/SetAppID", "/PATH=p", "/MESSAGE=m")]
        [InlineData(ParseError.SET_APP_ID_PATH_ARGUMENT_MISSING, "/SetAppID", "/APPID=a", "/PATH=p")]
        [InlineData(ParseError.SEND_MESSAGE_MESSAGE_ARGUMENT_MISSING, "/SendMessage", "/APPID=a", "/PATH=m")]
        [InlineData(ParseError.SEND_MESSAGE_APPID_ARGUMENT_MISSING, "/SendMessage", "/MESSAGE=m", "/APPID=a")]
        [InlineData(ParseError.COMMON_PARSE_ERROR)]
        [InlineData(ParseError.COMMON_PARSE_ERROR, "/CreateShortCut", "/TARGET=t", "/PATH=p")]
        public void ParseErrorsAreTheExitCode(ParseError error, params string[] args)
        {
            Assert.Equal((int)error, Run(args));
        }

        [Fact]
        public void ParserKeepsCommandsAndValuesApart()
        {
            // two commands between stray tokens, a value holding '=' and a bare option
            ParametersParser parser = new ParametersParser();
            // The tokens x and y belong to no command, "/APPID=k=v" keeps everything after the
            // first '=', and the bare /APPID is read back as "true".
            Assert.Equal(ParseError.OK, parser.Parse(new[] { "x", "/SetAppID", "/PATH=a.lnk", "/APPID=k=v", "y", "/SendMessage", "/APPID", "/MESSAGE=m" }));
            string value;
            parser.TryGetValue(ParameterKey.SET_APP_ID_APPID, out value);
            Assert.Equal("k=v", value);
            parser.TryGetValue(ParameterKey.SEND_MESSAGE_APPID, out value);
            Assert.Equal("true", value);
            parser.TryGetValue(ParameterKey.SET_APP_ID_PATH, out value);
            Assert.Equal("a.lnk", value);

            // the /PATH of the other command stays unset
            Assert.False(parser.TryGetValue(ParameterKey.CREATE_SHORTCUT_PATH, out value));
            Assert.Equal("", value);
        }
    }
}
