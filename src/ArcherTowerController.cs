/*
 * Fires arrows on fight ticks. A countdown fires one shot every 1/ArrowsPerSecond seconds while
 * the archer DPS level is nonzero or the Rocket spell is active, alternating between the two
 * towers and starting from a random one.
 */
using UnityEngine;

public class ArcherTowerController : MonoBehaviour
{
	public ArcherTower LeftTower;
	public ArcherTower RightTower;
	private ArcherTower NextTowerShooting;
	public float ArrowsPerSecond = 5.0f;

	private float shootTimer;

	private void Awake()
	{
		// At the default 5 arrows per second, the first shot comes after 0.2 s.
		shootTimer = 1.0f / ArrowsPerSecond;
		NextTowerShooting = Random.Range(0.0f, 1.0f) <= 0.5f ? LeftTower : RightTower;
	}

	private void OnEnable()
	{
		FightController.Instance.OnTick += Tick;
	}

	private void OnDisable()
	{
		FightController.Instance.OnTick -= Tick;
	}

	private void Tick(float deltaTime)
	{
		if(Values.Level(ValueMediators.Player, Data.UpgradeTypes.ArcherDPS, GameCurrencies.Default) != 0 || SpellController.Instance.IsSpellActive(Spells.Rocket))
		{
			shootTimer -= deltaTime;
			if(shootTimer <= 0.0f)
			{
				Shoot();
				// Adding the interval keeps any overshoot, so the average rate holds. For example,
				// a timer at -0.05 becomes 0.15. At most one shot fires per tick.
				shootTimer += 1.0f / ArrowsPerSecond;
			}
		}
	}

	public void Shoot()
	{
		AudioController.Instance.PlayAudioClip("fightArrowReleased");
		// Monsters take priority, and a random catapult is the target only when no monster is
		// alive.
		if(MonsterController.Instance.AliveMonsters > 0)
		{
			NextTowerShooting.Shoot(MonsterController.Instance.GetRandomAliveMonster());
		}
		else
		{
			NextTowerShooting.Shoot(CatapultController.Instance.GetRandomCatapult());
		}
		NextTowerShooting = NextTowerShooting == LeftTower ? RightTower : LeftTower;
	}
}
