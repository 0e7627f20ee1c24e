using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace ToStdCpp
{
    class Program
    {
        /// <summary>
        /// Matches an #include whose target ends in ".h" followed by a quote, space or "&gt;", so
        /// includes of ".hpp", ".hh" or other headers are left alone.
        /// </summary>
        private static readonly string cInclude = "#include\\s*[\" <].*\\.h[\" >]";
        private static readonly HashSet<string> ccppFileExtensions = new HashSet<string> { ".h", ".hpp", ".hh", ".cpp", ".c", ".cc" };

        // Copy the directory and all subdirectories, even if the destination directory has files with the same name.
        public static void CopyDirectoryTo(string srcDir, string dstDir)
        {
            // Check if the destination directory already exists
            if (!Directory.Exists(dstDir))
            {
                Directory.CreateDirectory(dstDir);
            }

            // Get all files in the current directory, then copy them to the destination directory
            foreach (var file in Directory.GetFiles(srcDir))
            {
                var dstFile = Path.Combine(dstDir, Path.GetFileName(file));
                // Existing destination files with the same name are overwritten.
                File.Copy(file, dstFile, true);
            }

            // Recursively copy the subdirectories
            foreach (var subDir in Directory.GetDirectories(srcDir))
            {
                var dstSubDir = Path.Combine(dstDir, Path.GetFileName(subDir));
                CopyDirectoryTo(subDir, dstSubDir);
            }
        }

        // Convert the C/C++ files of the directory and all subdirectories, even if the destination directory has files with the same name.
        public static void CopyDirectoryTo_Cpp(string srcDir, string dstDir)
        {
            // Check if the destination directory already exists
            if (!Directory.Exists(dstDir))
            {
                Directory.CreateDirectory(dstDir);
            }

            // Get all C/C++ files in the current directory, then convert them into the destination directory
            foreach (var file in Directory.GetFiles(srcDir))
            {
                // Change the extension of the source file to a proper extension.
                string extension = Path.GetExtension(file);
                string filename = Path.GetFileNameWithoutExtension(file);

                // if it is a C/C++ file, change the extension.
                if (ccppFileExtensions.Contains(extension))
                {
                    // Only ".h" is renamed to ".hpp"; the other C/C++ extensions keep their names,
                    // and includes are rewritten to match this single rename.
                    if (extension == ".h") extension = ".hpp";

                    // Files whose extension is not in the set are never written, so the
                    // destination gets only C/C++ sources and headers.
                    var dstFile = Path.Combine(dstDir, filename + extension);

                    try
                    {
                        File.WriteAllText(dstFile, C2Cpp(File.ReadAllText(file)));
                    }
                    catch (Exception ex)
                    {
                        // A failed file is reported and skipped so the rest of the tree is still
                        // converted; the destination file may then be missing or left as it was.
                        Console.Error.WriteLine($"File [{file}] conversion failed! \n{ex.Message}\n{ex.StackTrace}");
                    }
                }
            }

            // Recursively copy the subdirectories
            foreach (var subDir in Directory.GetDirectories(srcDir))
            {
                var dstSubDir = Path.Combine(dstDir, Path.GetFileName(subDir));
                CopyDirectoryTo_Cpp(subDir, dstSubDir);
            }
        }

        /// <summary>
        /// Like the #include "xxx.h", change the included file extensions to .hpp
        /// </summary>
        /// <param name="content">The content of the source file.</param>
        /// <returns>The modified content.</returns>
        static string C2Cpp(string content)
        {
            return Regex.Replace(
                content, cInclude,
                (m) =>
                {
                    // Only a ".h" that ends a name (followed by a quote, space or ">") is
                    // replaced, so "my.header.h" or "x.h/y.h" keep their other ".h".
                    return Regex.Replace(m.Value, "\\.h(?=[\" >])", ".hpp");
                });
        }

        static void Main(string[] args)
        {
            string srcDir = null;
            string dstDir = null;
            string language = null;
            // Parse the arguments
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // Switches are matched case-insensitively, while the values of -s and -d keep
                    // their case.
                    var arg = args[i].ToLower();
                    if (arg == "-s" || arg == "-source")
                    {
                        // Reading past the last argument throws, which the catch below reports as
                        // an incorrect command.
                        srcDir = args[++i];
                    }
                    else if (arg == "-d" || arg == "-destination")
                    {
                        dstDir = args[++i];
                    }
                    else if (arg == "-l" || arg == "-language")
                    {
                        // Language values are lower-cased, so "Cpp", "C++" and "C" all match the
                        // checks below.
                        language = args[++i].ToLower();
                    }

                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"The input command is incorrect!\n{ex.Message}\n{ex.StackTrace}");
                return;
            }



            // Check if the source directory is defined
            if (srcDir == null)
            {
                Console.Error.WriteLine("Missing command [-s] source directory!");
                return;
            }

            // Check if the destination directory is defined
            if (dstDir == null)
            {
                Console.Error.WriteLine("Missing command [-d] destination directory!");
                return;
            }

            // Check if the language is defined
            if (language == null)
            {
                Console.Error.WriteLine("Missing command [-l] language: Cpp or C!");
                return;
            }

            // Check if the source directory exists
            if (!Directory.Exists(srcDir))
            {
                Console.Error.WriteLine($"Source directory [{srcDir}] does not exist!");
                return;
            }

            //Copy the directory
            if (language == "cpp" || language == "c++")
            {
                // Return here so the C++ copy is not followed by the plain copy.
                CopyDirectoryTo_Cpp(srcDir, dstDir);

                return;
            }
            // Any other language value falls through and nothing is copied, with no message.
            if (language == "c")
            {
                CopyDirectoryTo(srcDir, dstDir);
            }
        }
    }
}
