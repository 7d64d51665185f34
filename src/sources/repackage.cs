/*
 * Moves each .java file at the top of a source directory into a subdirectory built from a dotted
 * package name, then puts a package declaration at the start of each moved file. Program checks
 * for two arguments and hands them to CoreApp. Run resolves the paths, and RepackageFiles creates
 * the target directory and handles the files one by one, first moving each and then rewriting it.
 * The first failure stops the run, and files handled before it stay moved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace repackage {
	public class CoreApp {
		private string[] mArgs;
		private string mSrcDir;
		private string mPackage;
		private string mDestDir;

		public CoreApp(string[] args) {
			mArgs = args;
		}

		public int Run() {
			mSrcDir = Path.GetFullPath(mArgs[0]);
			mPackage = mArgs[1];
			// Dots become directory separators, so "com.example.app" maps to com/example/app under
			// the source directory on Unix.
			mDestDir = mPackage.Replace('.', Path.DirectorySeparatorChar);
			// From here mPackage holds the declaration text without its semicolon, which
			// RewriteFile adds.
			mPackage = string.Format("package {0}", mPackage);
			mDestDir = Path.Combine(mSrcDir, mDestDir);
			if (!Directory.Exists(mSrcDir)) {
				Console.WriteLine("Could not find source directory {0}", mSrcDir);
				return 1;
			}
			Console.WriteLine("Repackage sources in {0} to {1}", mSrcDir, mPackage);
			if (!RepackageFiles()) {
				return 1;
			}
			return 0;
		}

		private bool RepackageFiles() {
			if (!Directory.Exists(mDestDir)) {
				try {
					Directory.CreateDirectory(mDestDir);
				} catch {
					Console.WriteLine("Could not create package directory{0}", mDestDir);
					return false;
				}
			}

			// Only the top level is searched, so files already moved into the package subdirectory
			// are not matched.
			string[] srcFiles = Directory.GetFiles(mSrcDir, "*.java");
			foreach (string fileName in srcFiles) {
				if (!RepackageFile(fileName)) {
					Console.WriteLine("ERROR in repackaging file {0}", fileName);
					return false;
				}
			}

			return true;
		}

		private bool RepackageFile(string fileName) {
			Console.WriteLine("Repackage {0}", fileName);
			string destFile = Path.Combine(mDestDir, Path.GetFileName(fileName));
			try {
				// If the destination file already exists, this throws, the file counts as failed
				// and the run stops.
				File.Move(fileName, destFile);
			} catch {
				Console.WriteLine("Could not move file {0}", fileName);
				return false;
			}
			if (!RewriteFile(destFile)) {
				return false;
			}
			return true;
		}

		private bool RewriteFile(string fileName) {
			try {
				string[] lines = File.ReadAllLines(fileName);
				List<string> newLines = new List<string>();
				// The declaration becomes the first line, and the original lines follow unchanged.
				newLines.Add(string.Format("{0};", mPackage));
				foreach (string line in lines) {
					newLines.Add(line);
				}
				File.WriteAllLines(fileName, newLines.ToArray());
			} catch {
				Console.WriteLine("Could not rewrite {0}", fileName);
				return false;
			}
			return true;
		}
	}

	static class Program {
		static int Main(string[] args) {
			Console.WriteLine("Repackage tool by Calravan.");

			if (args.Length < 2) {
				string exeName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
				Console.WriteLine("Usage: {0} [SOURCEPATH] [PACKAGENAME]", exeName);
				return 1;
			}

			CoreApp app = new CoreApp(args);
			return app.Run();
		}
	}
}
