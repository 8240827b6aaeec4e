/*
 * Keeps the single list of four traps, sets their prices from formulas, loads each trap's saved
 * state and tracks which trap is selected. Initialize must run before the prices hold their
 * formula values, and it runs in full on every call.
 */
using System;
using System.Collections.Generic;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;

public class DataTraps : IInitializable {
    private static DataTraps instance;

    /// <summary>
    /// Initialize assigns prices by position, so this order must match priceTrap25, priceTrap50,
    /// priceTrap75 and priceTrap100.
    /// </summary>
    public readonly List<Trap> Traps = new List<Trap>() { new Trap(25, 1, GameCurrencies.Crystal),
        new Trap(50, 2, GameCurrencies.Crystal),
        new Trap(75, 3, GameCurrencies.Crystal),
        new Trap(100, 3, GameCurrencies.Premium) };

    private DataTraps() {
    }
    
    public static DataTraps Instance {
        get {
            if (instance == null) {
                instance = new DataTraps();
            }

            return instance;
        }
    }

    public bool IsInitialized { get; set; }

    public int StoredTotal {
        get {
            int result = 0;
            foreach (Trap trap in Traps) {
                result += trap.Stored;
            }

            return result;
        }
    }

    public Trap CurrentlySelected { get; private set; }

    public void Select(int index) {
        // An out-of-range index throws and leaves the previous selection in place.
        if (index >= 0 && index < Traps.Count) {
            CurrentlySelected = Traps[index];
        }
        else {
            throw new Exception("Invalid trap index! " + index);
        }
    }

    public void Deselect() {
        CurrentlySelected = null;
    }

    public void Initialize() {
        // Any failure, such as a missing module or formula, leaves IsInitialized false. Prices set
        // before the failure remain.
        try{
            IFormulaEvaluatorModule formulaEvaluatorModule = ModuleManager.GetModule<IFormulaEvaluatorModule>();
            Traps[0].Price = (int) formulaEvaluatorModule.Evaluate("priceTrap25");
            Traps[1].Price = (int) formulaEvaluatorModule.Evaluate("priceTrap50");
            Traps[2].Price = (int) formulaEvaluatorModule.Evaluate("priceTrap75");
            Traps[3].Price = (int) formulaEvaluatorModule.Evaluate("priceTrap100");
            foreach (Trap trap in Traps) {
                trap.Load();
            }
            IsInitialized = true;
        }
        catch(Exception){
            IsInitialized = false;
        }
    }
}
