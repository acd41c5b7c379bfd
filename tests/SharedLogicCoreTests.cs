/*
 * Checks the shared-logic core: the generated wrapper for a module method carries a numeric
 * command code, ProcessCommand runs that method from the code and serialised arguments, the
 * QuestModule wrappers compile with Roslyn against the game's references, and unknown codes or
 * modules throw.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Exceptions;
using Xunit;

namespace Game.Tests
{
    public class SharedLogicCoreTests
    {
        [Fact]
        public void AGeneratedCommandWrapperRunsItsModuleMethodByCode()
        {
            var code = new ConcreteSLCreater().GenerateCodeForSharedCommands();
            var wrapper = code[nameof(ExampleModule)];
            Assert.Contains("public static int Sum(int arg0,int arg1)", wrapper);
            // The code is read from the generated text: the number in the first SL.ProcessCommand
            // call.
            var commandCode = int.Parse(Regex.Match(wrapper, @"SL\.ProcessCommand\((\d+),").Groups[1].Value);
            var core = ConcreteSLCreater.CreateNewSharedLogic();

            // Arguments go in as a serialised object array; 2 and 3 give 5, and the module keeps 5
            // in its list of sums.
            var result = core.ProcessCommand(commandCode, Serializer.Serialize(new object[] { 2, 3 }));

            Assert.Equal(5, result);
            Assert.Equal(new[] { 5 }, core.Get<ExampleModule>().GetSums());
            // The code in the wrapper must equal the one the hash maps hold for ExampleModule.Sum.
            Assert.Equal(core.HashMaps.MethodNameToMethdoCode["ExampleModule.Sum"], commandCode);
        }

        [Fact]
        public void TheGeneratedQuestModuleWrappersCompile()
        {
            var wrapper = new ConcreteSLCreater().GenerateCodeForSharedCommands()[nameof(QuestModule)];
            // The wrappers belong in the game's assembly, whose Commands holds SL: the compilation takes the name the game
            // shows its internals to.
            var sl = "namespace ConcreteSharedLogic { public static partial class Commands { static SharedLogic.Core.SharedLogicCore SL; } }";
            var game = typeof(QuestModule).Assembly;
            // The references are the game assembly's own references, loaded to get their file
            // locations, plus the game and the core library.
            var references = game.GetReferencedAssemblies().Select(Assembly.Load).Append(game).Append(typeof(object).Assembly);
            var compilation = CSharpCompilation.Create("Game.Tests", new[] { CSharpSyntaxTree.ParseText(wrapper), CSharpSyntaxTree.ParseText(sl) },
                references.Select(a => MetadataReference.CreateFromFile(a.Location)), new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

            Assert.Contains("(ConcreteSharedLogic.Modules.QuestModule.Quest arg0)", wrapper);
            // Only errors count; warnings in the generated code are allowed.
            Assert.Empty(compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
        }

        [Fact]
        public void AnUnknownCommandCodeOrModuleIsRefused()
        {
            var core = ConcreteSLCreater.CreateNewSharedLogic();
            // One above the largest known code is sure to be unused.
            var unknownCode = core.HashMaps.MethodCodeToMethdoInfo.Keys.Max() + 1;

            Assert.Throws<MethodNotFoundException>(() => core.ProcessCommand(unknownCode, Serializer.Serialize(new object[0])));
            // A core built only with SavesMigrationModule has no ExampleModule to return.
            Assert.Throws<ModuleNotFoundException>(() => new SharedLogicCore(new[] { typeof(SavesMigrationModule) }).Get<ExampleModule>());
        }
    }
}
