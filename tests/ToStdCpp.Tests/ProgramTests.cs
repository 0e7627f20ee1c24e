/*
 * Tests drive the converter end to end by writing a source tree under a fresh temporary root,
 * invoking the ToStdCpp assembly's entry point with command-line flags, and checking both its
 * standard-error output and the files left in the destination. Write creates files relative to
 * that root, and Run captures the error text of one call, where an empty string means success.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace ToStdCpp.Tests
{
    // Console.SetError is process-wide, so every test that runs Main stays in this one class.
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own root, src and dst.
        /// </summary>
        private readonly string root, src, dst;

        public ProgramTests()
        {
            // Only root is created; src and dst are plain paths, which lets a test assert dst was
            // never made.
            root = Directory.CreateTempSubdirectory("tostdcpp").FullName;
            src = Path.Combine(root, "src");
            dst = Path.Combine(root, "dst");
        }

        private void Write(string path, string text)
        {
            var full = Path.Combine(root, path);
            // Parent directories come first, so nested paths such as src/sub/c.cc can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
        }

        private static string Run(params string[] args)
        {
            var error = new StringWriter();
            var old = Console.Error;
            Console.SetError(error);
            // Main takes a string array, so args is wrapped as the single element of the object
            // array; finally restores Console.Error even if Main throws.
            try { Assembly.Load("ToStdCpp").EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetError(old); }
            return error.ToString();
        }

        [Theory]
        [InlineData("Cpp")]
        [InlineData("C++")]
        public void CppConvertsSourcesAndRewritesHeaderIncludes(string language)
        {
            // Quoted and angle includes ending in .h expect .hpp, .hpp and .hh stay, and only the
            // final extension changes, e.g. x.h/y.h becomes x.h/y.hpp.
            Write("src/a.c", "#include \"x.h\"\n#include <y.h>\n#include \"z.hpp\"\n#include \"w.hh\"\n"
                + "#include \"my.header.h\"\n#include \"x.h/y.h\"\n");
            Write("src/b.h", "int b;");
            Write("src/sub/c.cc", "#include \"../b.h\"");
            Write("src/notes.txt", "text");

            Assert.Equal("", Run("-s", src, "-d", dst, "-l", language));

            Assert.Equal("#include \"x.hpp\"\n#include <y.hpp>\n#include \"z.hpp\"\n#include \"w.hh\"\n"
                + "#include \"my.header.hpp\"\n#include \"x.h/y.hpp\"\n", File.ReadAllText(Path.Combine(dst, "a.c")));
            Assert.Equal("int b;", File.ReadAllText(Path.Combine(dst, "b.hpp")));
            Assert.Equal("#include \"../b.hpp\"", File.ReadAllText(Path.Combine(dst, "sub", "c.cc")));
            // In C++ mode headers are renamed rather than copied, and non-source files are left
            // out.
            Assert.False(File.Exists(Path.Combine(dst, "b.h")));
            Assert.False(File.Exists(Path.Combine(dst, "notes.txt")));
        }

        [Fact]
        public void CCopiesTheWholeTreeOverwritingExistingFiles()
        {
            Write("src/a.h", "#include \"x.h\"");
            Write("src/sub/notes.txt", "new");
            Write("dst/sub/notes.txt", "old");

            // Lowercase c is accepted, and C mode copies every file unchanged, overwriting
            // existing ones.
            Assert.Equal("", Run("-s", src, "-d", dst, "-l", "c"));

            Assert.Equal("#include \"x.h\"", File.ReadAllText(Path.Combine(dst, "a.h")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dst, "sub", "notes.txt")));
        }

        [Fact]
        public void CommandMistakesAreReportedAndNothingIsWritten()
        {
            Write("src/a.c", "");

            Assert.StartsWith("Missing command [-l] language: Cpp or C!", Run("-s", src, "-d", dst));
            Assert.StartsWith("Source directory [", Run("-s", Path.Combine(root, "none"), "-d", dst, "-l", "c"));
            Assert.StartsWith("The input command is incorrect!", Run("-d", dst, "-l", "c", "-s"));
            Assert.False(Directory.Exists(dst));
        }

        [Fact]
        public void AFileThatCannotBeWrittenIsReportedAndTheRestConverted()
        {
            Write("src/a.c", "");
            Write("src/b.h", "int b;");
            // A directory at the target path makes writing a.c fail while b.h still converts.
            Directory.CreateDirectory(Path.Combine(dst, "a.c"));

            Assert.StartsWith("File [" + Path.Combine(src, "a.c") + "] conversion failed!", Run("-s", src, "-d", dst, "-l", "cpp"));
            Assert.Equal("int b;", File.ReadAllText(Path.Combine(dst, "b.hpp")));
        }
    }
}
