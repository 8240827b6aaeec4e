/*
 * Pairs a name with a numeric value; TutorialRequirement keeps its name and target this way.
 */
using System;
namespace CraftClicker.Tutorial
{
    internal struct TutorialArgument
    {
        internal TutorialArgument(String name, double value)
        {
            Name = name;
            Value = value;
        }
        internal double Value { get; private set; }
        internal String Name { get; private set; }
    }
}
