using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Compiles VB scripts in memory with Roslyn (Mono's own VB provider runs vbnc, which isn't
	/// there) and fills the CompilerResults CodeDOM callers read: Errors (line and column from 1)
	/// and CompiledAssembly. A reference given by file name only is taken from the framework's
	/// directory.
	/// </summary>
	public class VBScriptCodeProvider : CodeDomProvider
	{
		/// <summary>
		/// The framework assemblies the script template and the devices' members use.
		/// </summary>
		private static readonly string[] FRAMEWORK = { "mscorlib.dll", "System.dll", "System.Core.dll", "System.Xml.dll", "System.Drawing.dll", "System.Windows.Forms.dll", "Microsoft.VisualBasic.dll" };

		public override CompilerResults CompileAssemblyFromSource(CompilerParameters options, params string[] sources)
		{
			string frameworkDir = RuntimeEnvironment.GetRuntimeDirectory();
			MetadataReference[] references = FRAMEWORK.Concat(options.ReferencedAssemblies.Cast<string>())
				.Select(r => Path.Combine(frameworkDir, r)).Distinct()
				.Select(r => (MetadataReference)MetadataReference.CreateFromFile(r)).ToArray();
			VisualBasicCompilation compilation = VisualBasicCompilation.Create("script_" + Guid.NewGuid().ToString("N"),
				sources.Select(s => VisualBasicSyntaxTree.ParseText(s)), references,
				new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

			CompilerResults results = new CompilerResults(options.TempFiles);
			using (MemoryStream image = new MemoryStream())
			{
				Microsoft.CodeAnalysis.Emit.EmitResult emitted = compilation.Emit(image);
				foreach (Diagnostic d in emitted.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
				{
					LinePosition at = d.Location.GetLineSpan().StartLinePosition;
					results.Errors.Add(new CompilerError("script", at.Line + 1, at.Character + 1, d.Id, d.GetMessage()));
				}
				if (emitted.Success)
				{
					results.CompiledAssembly = Assembly.Load(image.ToArray());
				}
			}
			return results;
		}

		[Obsolete]
		public override ICodeGenerator CreateGenerator()
		{
			throw new NotSupportedException();
		}

		[Obsolete]
		public override ICodeCompiler CreateCompiler()
		{
			throw new NotSupportedException();
		}
	}
}
