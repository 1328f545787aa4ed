/*
 * Keeps a name-keyed registry of delegates that build calculator processors. The static
 * constructor fills it with built-in creators before first use. RegisterProcessor can later add,
 * replace or remove entries, and CreateProcessor uses a processor meta's Name to build one around
 * a given calculator.
 */
using System;
using System.Collections.Generic;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Calculators;



namespace Alsaren.Modules.MeasureModule
{
    internal static class CalculatorProcessorFactory
    {
        static CalculatorProcessorFactory()
        {
			_processorCreator = new Dictionary<string, Func<CalculatorProcessorMeta, ICalculator, ICalculatorProcessor>>();
            RegisterCreators();
        }

        private static void RegisterCreators()
        {
            _processorCreator.Add("GAEDD", GAEDDProcessorByGATable.CreateProcessor);
            // The EFW creator is registered only when the SupportEFW setting under
            // Product-GeneralSpecification reads true, with true passed as its default.
            if (Alsaren.Infrastructure.ResourceManager.GetValue<bool>("Product-GeneralSpecification", "SupportEFW", true))
            {
                _processorCreator.Add("EFWProcessor", (CalculatorProcessorMeta meta, ICalculator calculator) => { return new EFWProcessor(meta, calculator); });
            }
            _processorCreator.Add("ValueReferenceProcessor", (CalculatorProcessorMeta meta, ICalculator calculator) => { return new ValueReferenceProcessor(meta, calculator); });
        }




        public static void RegisterProcessor(string name, Func<CalculatorProcessorMeta,ICalculator,  ICalculatorProcessor> processorCreator)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // A null creator unregisters the name, so CreateProcessor then returns null for it. A
            // non-null creator overwrites any existing entry, the built-ins included.
            if (processorCreator != null)
            {
                _processorCreator[name] = processorCreator;   
            }
            else
            {
                _processorCreator.Remove(name);
            }
        }





        public static ICalculatorProcessor CreateProcessor(CalculatorProcessorMeta processorMeta, ICalculator calculator)
        {
            if (processorMeta == null || calculator == null)
            {
                throw new ArgumentException();
            }

            Func<CalculatorProcessorMeta, ICalculator, ICalculatorProcessor> processorCreator;
            // Lookup uses the exact, case-sensitive name, and an unregistered name yields null
            // rather than an exception.
            if (_processorCreator.TryGetValue(processorMeta.Name, out processorCreator) && processorCreator != null)
            {
                return processorCreator(processorMeta, calculator);
            }

            return null;
        }


        private static readonly Dictionary<string, Func<CalculatorProcessorMeta, ICalculator, ICalculatorProcessor>> _processorCreator;
    }
}
