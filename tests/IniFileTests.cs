using System;
using System.IO;
using Xunit;

namespace irvoip.Tests
{
    public class IniFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own temporary file.
        /// Dispose deletes it, and File.Delete does not throw when no file was written.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        public void Dispose()
        {
            File.Delete(_path);
        }

        [Fact]
        public void WrittenValueIsReadBackFromTheFile()
        {
            new IniFile(_path).IniWriteValue("IrVoIP", "SpeakerSelected", "Altoparlante 2");

            // A second IniFile shows the value comes from the file, not from memory.
            Assert.Equal("Altoparlante 2", new IniFile(_path).IniReadValue("IrVoIP", "SpeakerSelected"));
        }

        [Fact]
        public void ReplacingOneKeyKeepsTheOthers()
        {
            IniFile ini = new IniFile(_path);
            ini.IniWriteValue("IrVoIP", "SpeakerSelected", "A");
            ini.IniWriteValue("IrVoIP", "MicrophonesSelected", "M");
            ini.IniWriteValue("G1", "Chiamante", "mario");
            ini.IniWriteValue("IrVoIP", "SpeakerSelected", "B");

            Assert.Equal("B", ini.IniReadValue("IrVoIP", "SpeakerSelected"));
            Assert.Equal("M", ini.IniReadValue("IrVoIP", "MicrophonesSelected"));
            Assert.Equal("mario", ini.IniReadValue("G1", "Chiamante"));
            // Exactly one such line must exist, so the replaced key was overwritten in place
            // rather than added again.
            Assert.Single(File.ReadAllLines(_path), "SpeakerSelected=B");
        }

        [Fact]
        public void MissingKeyOrFileReadsEmpty()
        {
            // No write has happened yet, so the file does not exist.
            Assert.Equal("", new IniFile(_path).IniReadValue("IrVoIP", "SpeakerSelected"));

            new IniFile(_path).IniWriteValue("IrVoIP", "SpeakerSelected", "A");
            Assert.Equal("", new IniFile(_path).IniReadValue("IrVoIP", "MicrophonesSelected"));
            // The key exists, but under a different section.
            Assert.Equal("", new IniFile(_path).IniReadValue("G1", "SpeakerSelected"));
        }
    }
}
