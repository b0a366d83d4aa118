using Xunit;

namespace irvoip.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void SendLineFillsEveryParameter()
        {
            // The mixed-case "-COMMAND" shows that switch names ignore case. -show comes last
            // because it takes no value.
            string[] args = { "-COMMAND", "SEND", "-port", "5070", "-username", "mario", "-remote_username", "luigi",
                "-remote_ip", "127.0.0.1", "-remote_port", "5080", "-gid", "G1", "-config", "conf.ini",
                "-logfolder", "log/", "-statfile", "stat.ini", "-show" };

            // CheckParameters replaces the static Parameters, so it is read only after the call.
            Assert.True(CommandLine.CheckParameters(args));
            CommandLine.CommandLineParameters p = CommandLine.Parameters;
            Assert.Equal("SEND", p.Command);
            Assert.Equal(5070, p.Port);
            Assert.Equal("mario", p.UserName);
            Assert.Equal("luigi", p.Remote_UserName);
            Assert.Equal("127.0.0.1", p.Remote_IP);
            Assert.Equal(5080, p.Remote_PORT);
            Assert.Equal("G1", p.GID);
            Assert.Equal("conf.ini", p.Configfilename);
            Assert.Equal("log/", p.Logfolder);
            Assert.Equal("stat.ini", p.Statfilename);
            Assert.True(p.Show);
        }

        [Fact]
        public void ReceiveLineLeavesOptionalSwitchesEmpty()
        {
            Assert.True(CommandLine.CheckParameters(new[] { "-command", "RECEIVE", "-port", "5060", "-username", "sala" }));
            CommandLine.CommandLineParameters p = CommandLine.Parameters;
            Assert.Equal("RECEIVE", p.Command);
            Assert.Equal("sala", p.UserName);
            Assert.Equal("", p.Remote_IP);
            Assert.Equal("", p.GID);
            Assert.Equal("", p.Configfilename);
            Assert.Equal("", p.Logfolder);
            Assert.Equal("", p.Statfilename);
            Assert.False(p.Show);
        }

        /// <summary>
        /// The lines are refused, in order, for: no -remote_ip, an unknown command, a port that is
        /// not a number, -username with no value, and the unknown -volume.
        /// </summary>
        [Theory]
        [InlineData("-command SEND -port 5060 -username mario -remote_username luigi -remote_port 5080")]
        [InlineData("-command CALL -port 5060 -username mario")]
        [InlineData("-command RECEIVE -port cinque -username mario")]
        [InlineData("-command RECEIVE -port 5060 -username")]
        [InlineData("-command RECEIVE -port 5060 -username mario -volume 3")]
        public void BadLineIsRefused(string line)
        {
            // Splitting on spaces means no value in these lines can hold a space.
            Assert.False(CommandLine.CheckParameters(line.Split(' ')));
        }
    }
}
