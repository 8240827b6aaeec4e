/*
 * Provides the two wall upgrades, health and resistance. Their prices and values come from
 * formulas named after the upgrade type and the level.
 */
using System.Collections.Generic;
using Alvario.Modules.FormulaEvaluator;

public class DataWall : Data {
	public DataWall() {
		InitializeSupported();
		InitializeUpgradeInformation();
		Load();
	}

    protected override void InitializeSupported() {
        supported = new List<UpgradeTypes>() {
            UpgradeTypes.WallHealth,
            UpgradeTypes.WallResistance
        };
    }

    /// <summary>
    /// For example, WallHealth at level 2 evaluates "GetWallHealthUpgradePrice(2)", scaled by
    /// priceFactor.
    /// </summary>
    public override double GetUpgradePrice(UpgradeTypes type, int level, double priceFactor = 1, GameCurrencies currencyProducedByBuilding = 0) {
        if(IsSupportedType(type)) {
            return Evaluator.Evaluate("Get" + type.ToString() + "UpgradePrice(" + (level) + ")") * priceFactor;
        }

        throw UnsupportedUpgradeType(type);
    }

	public override double GetValue(UpgradeTypes type, int level = -1) {
		// A level of -1 means the stored level; it is resolved before the supported-type check.
		if (level == -1) {
			level = GetLevel(type);
		}

		if (IsSupportedType(type)) {
            switch(type) {
                case UpgradeTypes.WallHealth: {
                    // Below level 1, health falls back to the base formula value, whereas
                    // resistance at level 0 is simply 0.
                    if(level < 1) {
                        return Evaluator.Evaluate("healthValueBase");
                    }

                    return Evaluator.Evaluate("Get" + type.ToString() + "Value(" + level + ")");
                }
                case UpgradeTypes.WallResistance: {
                    if(level < 1) {
                        return 0;
                    }

                    return Evaluator.Evaluate("Get" + type.ToString() + "Value(" + level + ")");
                }
                default: {
                    return 0;
                }
            }
		}

        throw UnsupportedUpgradeType(type);
	}
}
