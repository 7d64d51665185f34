/*
 * Runs the repackage program's entry point in-process with argument arrays, then checks exit codes
 * and the files left in a temporary directory.
 */
using System;
using System.IO;
using repackage;
using Xunit;

namespace repackage.Tests {
	public class RepackageTests {
		/// <summary>
		/// A new GUID-named path that exists only once a test creates it; the first check in
		/// CheckedMistakesReturnOne relies on that.
		/// </summary>
		private string mDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		private static int Start(params string[] args) {
			// Wrapping args in an object array passes it as Main's single string-array argument;
			// the cast expects an int exit code.
			return (int)typeof(CoreApp).Assembly.EntryPoint.Invoke(null, new object[] { args });
		}

		[Fact]
		public void MovesJavaFilesIntoPackageAndWritesPackageLine() {
			Directory.CreateDirectory(mDir);
			File.WriteAllLines(Path.Combine(mDir, "A.java"), new[] { "import x; // café", "", "class A {}" });
			File.WriteAllText(Path.Combine(mDir, "B.java"), "class B {}\n");
			File.WriteAllText(Path.Combine(mDir, "notes.txt"), "keep\n");

			Assert.Equal(0, Start(mDir, "com.example.app"));

			string pkg = Path.Combine(mDir, "com", "example", "app");
			// The package line is prepended, and the non-ASCII comment and the blank line survive
			// unchanged.
			Assert.Equal(new[] { "package com.example.app;", "import x; // café", "", "class A {}" }, File.ReadAllLines(Path.Combine(pkg, "A.java")));
			Assert.Equal(new[] { "package com.example.app;", "class B {}" }, File.ReadAllLines(Path.Combine(pkg, "B.java")));
			Assert.Empty(Directory.GetFiles(mDir, "*.java"));
			Assert.Equal("keep\n", File.ReadAllText(Path.Combine(mDir, "notes.txt")));
		}

		[Fact]
		public void FewerThanTwoArgumentsPrintsUsage() {
			Assert.Equal(1, Start("only-one"));
		}

		[Fact]
		public void CheckedMistakesReturnOne() {
			Assert.Equal(1, Start(mDir, "com.example"));
			Assert.False(Directory.Exists(mDir));

			string pkg = Path.Combine(mDir, "com", "example");
			Directory.CreateDirectory(pkg);
			File.WriteAllText(Path.Combine(pkg, "A.java"), "old\n");
			File.WriteAllText(Path.Combine(mDir, "A.java"), "new\n");
			// A same-named file already in the package folder makes the run return 1 and leaves
			// that file as it was.
			Assert.Equal(1, Start(mDir, "com.example"));
			Assert.Equal("old\n", File.ReadAllText(Path.Combine(pkg, "A.java")));
		}
	}
}
