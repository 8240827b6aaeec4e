/*
 * Tests the formula evaluator module and the ModuleManager registry. Filled builds a new evaluator
 * for each test with the default functions and constants, then adds constants from "name;value"
 * lines and functions from "name;body;parameters" lines. The registry test uses OtherModule, which
 * counts its OnRegister and Dispose calls to show when the manager calls them.
 */
using System;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using Xunit;

namespace CraftClicker.Tests
{
    public class ModuleTests
    {
        interface ITestModule : IModule { }

        class OtherModule : ITestModule
        {
            /// <summary>
            /// Each counter goes up once per call.
            /// </summary>
            public int Registered, Disposed;
            public void OnRegister() { Registered++; }
            public void OnGameInitialized() { }
            public void Dispose() { Disposed++; }
        }


        static IFormulaEvaluatorModule Filled()
        {
            // as GameController.InitializeFormulaEvaluator fills it
            IFormulaEvaluatorModule module = new FormulaEvaluatorModule();
            module.InitializeDefaultFunctionsAndConstants();
            // Carriage returns are stripped so that lines with Windows endings split cleanly on
            // "\n".
            module.AddConstantsFromFile("base;10\r\nfactor;1.5".Replace("\r", string.Empty).Split('\n'), ';');
            // Fields are split on ';' and parameters on ','. Double calls the loaded Price.
            module.AddFunctionsFromFile("Price;base*pow(factor,level);level\nDouble;Price(x)*2;x".Split('\n'), ';', ',');
            return module;
        }

        [Fact]
        public void FormulaUsesLoadedFunctionConstantAndBuiltIn()
        {
            IFormulaEvaluatorModule module = Filled();
            // Price(2) = 10 * 1.5^2 = 22.5, and Double(2) = 45 plus the built-in PI.
            Assert.Equal(22.5, module.Evaluate("Price(2)"), 6);
            Assert.Equal(45 + Math.PI, module.Evaluate("Double(2)+PI"), 6);
        }

        [Fact]
        public void FormulaReadsNegatedOperandsAndExponents()
        {
            IFormulaEvaluatorModule module = Filled();
            // Minus signs apply in turn: 10 - (-3) = 13, and 10 - (-(-3)) = 7.
            Assert.Equal(13, module.Evaluate("base--3"), 6);
            Assert.Equal(7, module.Evaluate("base---3"), 6);
            // An "e" or "E" followed by a sign is read as an exponent: 10 - 0.01 = 9.99 and 1000 +
            // 0.5 = 1000.5.
            Assert.Equal(9.99, module.Evaluate("base-1e-2"), 6);
            Assert.Equal(1000.5, module.Evaluate("1E+3+0.5"), 6);
        }

        [Fact]
        public void FormulaFollowsAnOverriddenConstantOrFunction()
        {
            IFormulaEvaluatorModule module = Filled();
            Assert.Equal(22.5, module.Evaluate("Price(2)"), 6);
            Assert.Equal(11.5, module.Evaluate("base+factor"), 6);
            // Overriding base gives 20 + 1.5 = 21.5.
            module.AddConstant("base", 20);
            Assert.Equal(21.5, module.Evaluate("base+factor"), 6);
            // The redefined Price reads the new base: 20 * 2 = 40.
            module.AddFunction("Price", "base*level", "level");
            Assert.Equal(40, module.Evaluate("Price(2)"), 6);
        }

        [Fact]
        public void FormulaRejectsWrongArgumentCountAndUnknownNames()
        {
            IFormulaEvaluatorModule module = Filled();
            // Price takes one argument, so two must throw, as must an unknown name.
            Assert.ThrowsAny<Exception>(() => module.Evaluate("Price(1,2)"));
            Assert.ThrowsAny<Exception>(() => module.Evaluate("unknownName*2"));
        }

        [Fact]
        public void RegistryRegistersGetsAndUnregistersByType()
        {
            OtherModule first = new OtherModule(), second = new OtherModule();
            // Registering returns the module and calls OnRegister once. Lookup works by the
            // registered interface, not by the concrete class.
            Assert.Same(first, ModuleManager.RegisterModule<ITestModule>(first));
            Assert.Equal(1, first.Registered);
            Assert.Same(first, ModuleManager.GetModule<ITestModule>());
            Assert.Null(ModuleManager.GetModule<OtherModule>());

            // a second module of the same type is handed back but not stored
            Assert.Same(second, ModuleManager.RegisterModule<ITestModule>(second));
            Assert.Equal(0, second.Registered);
            Assert.Same(first, ModuleManager.GetModule<ITestModule>());

            // Unregistering disposes the held module and removes it.
            ModuleManager.UnregisterModule<ITestModule>();
            Assert.Equal(1, first.Disposed);
            Assert.Null(ModuleManager.GetModule<ITestModule>());
        }
    }
}
