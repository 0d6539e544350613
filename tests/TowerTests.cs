/*
 * Checks towers through the Play harness with the Lv and Runtime helpers. Build drags a tower kind
 * to a screen point. Tap opens a tower's panel, and "show" dumps the labels and button states.
 * Until steps frames until a condition holds or a frame limit runs out, running an optional action
 * at each step. The expected numbers come from level 1's 350 money and 20 health, with costs of 20
 * for kind 0, 50 for kind 1 and 30 for kind 2. For timing, one counted second is 30 fixed steps of
 * 0.04 s, which is 72 frames at 60 frames a second.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Towers: building and its rules, fighting, the tower panel and its money.</summary>
public class TowerTests {
	/// <summary>
	/// The label shows construction or upgrade progress as a percentage and is empty when the tower
	/// is ready.
	/// </summary>
	static string Label(Tower t) => t.labelUpgradeStatus.text;
	static SpriteEffect[] Effects => Lv.All<SpriteEffect>("SpriteEffect");

	// A built machine gun at screen point x y (level 1), ready.
	static Tower Gun(Play play, float x = 230, float y = 420) {
		play.Build(0, x, y);
		Tower t = Lv.Towers.Last();
		Assert.True(play.Until(() => Lv.Ready(t), 300));
		return t;
	}

	[Fact]
	public void DragFromATowerButtonBuildsAPaidTowerAndShowsItsConstruction() {
		using var play = new Play();
		play.EnterLevel();
		// The press at 58 35 grabs the machine gun button, and the moves drag the tower under the
		// pointer before release.
		play.Do("down 58 35", "move 200 400", "move 230 420");
		Tower t = Assert.Single(Lv.Towers);
		// The tower's centre is twice the screen point: 230,420 becomes 460,840.
		Assert.Equal(new Vector2(460, 840), t.centerFloat);
		Assert.NotNull(GameObject.FindGameObjectWithTag("MapGrid"));
		// While dragging, the grid is shown and nothing is paid; the 20 is taken only on release.
		Assert.Equal(350, Play.Money);
		play.Do("up");
		Assert.Equal(330, Play.Money);
		Assert.Null(GameObject.FindGameObjectWithTag("MapGrid"));
		Assert.Contains("SOUND_PLACEMENT", Runtime.Sounds);
		Assert.Contains("button Sprite enabled tower1 at 230 420\n", play.Do("show"));
		play.Do("frames 60");
		// After 60 frames the construction label is somewhere between 30 and 50 percent.
		Assert.InRange(int.Parse(Label(t).TrimEnd('%')), 30, 50);
		Assert.True(play.Until(() => Label(t) == "", 100));
		Assert.Contains("VOICE_CONSTRUCTION_COMPLETE", Runtime.Sounds);
		// Released on the path: refused, unpaid.
		play.Build(0, 286, 400);
		play.Do("frames 1");
		Assert.Single(Lv.Towers);
		Assert.Equal(330, Play.Money);
		Assert.Equal("SOUND_INVALID_SELECTED", Runtime.Sounds.Last());
	}

	[Theory]
	[InlineData(370, 360, true)]   // free ground
	[InlineData(110, 405, true)]   // just clear of the other tower's base
	[InlineData(110, 395, false)]  // on the other tower's base
	[InlineData(130, 380, false)]
	[InlineData(286, 400, false)]  // on the path
	[InlineData(200, 360, false)]  // beside the path, the base over its edge
	[InlineData(230, 50, false)]   // on the bottom bar
	[InlineData(230, 720, false)]  // under the top bar
	public void Placement_OnFreeBuildableGroundOnly(float x, float y, bool placed) {
		using var play = new Play();
		play.EnterLevel();
		Gun(play, 110, 360);
		// The second tower is a rocket launcher, so a valid place leaves 330 − 50 = 280.
		play.Build(1, x, y);
		play.Do("frames 1");
		Assert.Equal(placed ? 2 : 1, Lv.Towers.Length);
		Assert.Equal(placed ? 280 : 330, Play.Money);
	}

	[Fact]
	public void Placement_MoneyLocksTheButtonsItCannotPay() {
		using var play = new Play();
		play.EnterLevel();
		// Six rocket launchers at 50 each leave 350 − 300 = 50.
		foreach (var (x, y) in new[] { (60, 300), (110, 300), (60, 360), (110, 360), (160, 360), (60, 420) }) play.Build(1, x, y);
		Assert.Equal(50, Play.Money);
		Assert.True(Play.Get<tk2dButton>("Button_RocketLauncher").enabled);
		// After 20 more, the remaining 30 is below the rocket's 50, so that button locks while
		// Nitrogen (kind 2) stays active.
		play.Build(0, 110, 420);
		Assert.Equal(30, Play.Money);
		Assert.False(Play.Get<tk2dButton>("Button_RocketLauncher").enabled);
		Assert.Equal("tower2_icon_noactive", Play.Sprite("Button_RocketLauncher"));
		Assert.Equal("tower4_icon_active", Play.Sprite("Button_Nitrogen"));
		// A rocket launcher dropped at 30 money is refused: the count stays at 7 and no money is
		// taken.
		play.Build(1, 160, 420);
		Assert.Equal(7, Lv.Towers.Length);
		Assert.Equal(30, Play.Money);
		// Nitrogen takes the last 30, so every button locks.
		play.Build(2, 160, 420);
		Assert.Equal(0, Play.Money);
		foreach (var (b, s) in new[] { ("MachineGun", "tower1"), ("RocketLauncher", "tower2"), ("Nitrogen", "tower4") }) {
			Assert.False(Play.Get<tk2dButton>("Button_" + b).enabled);
			Assert.Equal(s + "_icon_noactive", Play.Sprite("Button_" + b));
		}
	}

	[Fact]
	public void TowersFireRocketsFlyAndKillsPayMoneyAndScoreWithAnExplosion() {
		using var play = new Play();
		play.EnterLevel();
		play.Build(1, 140, 640);
		Tower rocket = Lv.Towers.Single();
		play.Do("press Button_Wave");
		Weapon w = null;
		// The Weapon child appears only once the tower fires; up to 3000 frames are allowed.
		Assert.True(play.Until(() => (w = rocket.GetComponentInChildren<Weapon>()) != null, 3000));
		UnitEnemy target = w.unitEnemyTarget;
		play.Do("frames 2");
		Assert.Equal("rocket", w.sprite.CurrentSpriteName);
		// World position is the point centre divided by 32.
		Assert.Equal((Vector2)w.transform.position, w.centerFloat / 32);
		float far = (w.centerFloat - target.centerFloat).magnitude;
		play.Do("frames 3");
		Assert.True((w.centerFloat - target.centerFloat).magnitude < far);
		Assert.True(play.Until(() => target.isRemove, 300));
		play.Do("frames 1");
		// 350 − 50 for the tower, + 3 for the kill = 303, with 10 points scored.
		Assert.Equal(303, Play.Money);
		Assert.Equal(10, Play.Engine.scores);
		Vector2 at = target.centerFloat / 32;
		SpriteEffect[] here = Effects.Where(e => ((Vector2)e.transform.position - at).magnitude < 0.01f).ToArray();
		Assert.Contains(here, e => e.isAnimate && e.animateName == "BLOOD_EXPLOSION");
		// The blood sprite stays at z −0.5 at the kill's point.
		Assert.Contains(here, e => e.GetComponent<tk2dSprite>().CurrentSpriteName.StartsWith("blood") && e.transform.position.z == -0.5f);
		Assert.Contains(Runtime.Sounds, s => s.StartsWith("SOUND_BLOOD_0"));
		Assert.Contains(Runtime.Sounds, s => s.StartsWith("rocket_explosion"));
		// The wave of six pays 3$ and 10 points each.
		Assert.True(play.Until(() => Play.Text("Label_Info").StartsWith("Next wave"), 3000));
		// All six kills give 300 + 18 = 318 and 60 points, and health is untouched.
		Assert.Equal(318, Play.Money);
		Assert.Equal(60, Play.Engine.scores);
		Assert.Equal(20, Play.Health);
	}

	[Fact]
	public void Nitrogen_SlowsAndTintsItsTargetWhileTheFrostLasts() {
		using var play = new Play();
		play.EnterLevel();
		play.Build(2, 230, 420);
		play.Do("press Button_Wave");
		UnitEnemy u = null;
		Assert.True(play.Until(() => (u = Lv.Units.FirstOrDefault(x => x.delayCounter > 0)) != null, 3000));
		// A frosted unit moves at 40% of its maximum.
		Assert.Equal(u.MaxVelosity * 0.4f, u.Velosity, 3);
		Assert.NotEqual(Color.white, u.sprite.color);
		Vector2 from = u.centerFloat;
		play.Do("frames 60");
		// 60 frames are 25 fixed steps. At full speed the unit would cover MaxVelosity × 25, and
		// at 40% it stays under the 0.5 bound.
		Assert.True((u.centerFloat - from).magnitude < u.MaxVelosity * 25 * 0.5f);
		// One left behind, no longer hit, thaws back to its speed and colour.
		var frozen = new System.Collections.Generic.HashSet<UnitEnemy>();
		// Until's third argument runs at each step and collects every unit seen frosted. The wait
		// ends when one of them is alive with its counter back at 0.
		Assert.True(play.Until(() => frozen.Any(x => !x.isRemove && x.delayCounter == 0), 5000,
			() => frozen.UnionWith(Lv.Units.Where(x => x.delayCounter > 0))));
		UnitEnemy t = frozen.First(x => !x.isRemove && x.delayCounter == 0);
		Assert.Equal(t.MaxVelosity, t.Velosity);
		Assert.Equal(Color.white, t.sprite.color);
	}

	[Fact]
	public void Flamethrower_SetsUnitsBurningAndItsKillsLeaveNoBlood() {
		using var play = new Play();
		// Kind 4 on level 2 is the flamethrower.
		play.Level(2);
		play.Build(4, 140, 290);
		play.Do("press Button_Wave");
		UnitEnemy u = null;
		Assert.True(play.Until(() => (u = Lv.Units.FirstOrDefault(x => x.flameTime > 0)) != null, 3000));
		Assert.Equal(1.5f, u.flameTimeDamage);
		// Between shots (6 each) the burn takes its 1.5 on its own.
		var was = new System.Collections.Generic.Dictionary<UnitEnemy, float>();
		// Each step compares a unit's health with the previous step's. A drop of exactly 1.5 is a
		// burn tick, not a 6-point shot; `was` is replaced after each check.
		Assert.True(play.Until(() => {
			bool burnt = was.Any(p => Math.Abs(p.Value - p.Key.HealthCurrent - 1.5f) < 0.01f);
			was = Lv.Units.ToDictionary(x => x, x => x.HealthCurrent);
			return burnt;
		}, 3000));
		Assert.True(play.Until(() => Effects.Any(e => e.animateName == "BLACK_EXPLOSION"), 3000));
		// Burning kills show a black explosion and leave no blood sprite anywhere.
		Assert.DoesNotContain(Effects, e => e.GetComponent<tk2dSprite>().CurrentSpriteName.StartsWith("blood"));
	}

	[Fact]
	public void Howitzer_ShellFliesToThePointAndSplashesLeavingAScorch() {
		using var play = new Play();
		play.Level(3);
		// Kind 5 on level 3 is the howitzer.
		play.Build(5, 430, 340);
		Tower h = Lv.Towers.Single();
		play.Do("press Button_Wave");
		Weapon w = null;
		Assert.True(play.Until(() => (w = h.GetComponentInChildren<Weapon>()) != null, 3000));
		// The target point is captured at launch, and the shell must land exactly there.
		Vector2 point = w.TargetCoordinateFloat;
		play.Do("frames 1");
		Assert.Equal("shell", w.sprite.CurrentSpriteName);
		var hurt = Lv.Units.ToDictionary(x => x, x => x.HealthCurrent);
		Assert.True(play.Until(() => w.isRemove, 300));
		play.Do("frames 1");
		Assert.Equal(point, w.centerFloat);
		// At least one unit within FireRadiusWeapon + 5 of the landing point lost health.
		Assert.Contains(hurt.Keys, x => x.HealthCurrent < hurt[x] && (x.centerFloat - point).magnitude < h.FireRadiusWeapon + 5);
		// On landing, the shell's sprite turns into the scorch at z 0.
		Assert.StartsWith("black", w.sprite.CurrentSpriteName);
		Assert.Equal(0, w.transform.position.z);
		Assert.Contains(Runtime.Sounds, s => s.StartsWith("howitzer_explosion"));
	}

	[Fact]
	public void VehiclesWithInfantryLeaveSoldiersWhenKilled() {
		using var play = new Play();
		play.Level(3);
		foreach (var (kind, x, y) in new[] { (5, 640, 400), (4, 580, 440), (2, 600, 310), (0, 760, 240), (1, 540, 170) }) play.Build(kind, x, y);
		UnitEnemy carrier = null;
		// ??= keeps the first type 19 unit found, and the action presses the wave button whenever
		// it is open, for up to 8000 frames.
		Assert.True(play.Until(() => (carrier ??= Lv.Units.FirstOrDefault(x => x.UnitType == 19)) is UnitEnemy c && c.isRemove, 8000,
			() => { if (Lv.WaveOpen) play.Do("press Button_Wave"); }));
		// The carrier is marked for removal but not yet deleted when its soldiers are checked.
		Assert.False(carrier.isDelete);
		int last = carrier.unitNumber;
		// The soldiers it leaves are the units worth no score.
		UnitEnemy[] men = Lv.Units.Where(x => x.score == 0).ToArray();
		Assert.InRange(men.Length, 2, 4);
		Assert.All(men, m => {
			Assert.Contains(m.UnitType, new[] { 1, 2 });
			Assert.Equal(3, m.selectedPath);
			// Each soldier is on path 3, within 57 of the carrier's centre.
			Assert.InRange((m.centerFloat - carrier.centerFloat).magnitude, 0, 57);
		});
		play.Do("frames 2");
		// Two frames later the soldiers have already taken damage.
		Assert.All(men, m => Assert.True(m.HealthCurrent < m.HealthFull));
	}

	[Fact]
	public void ManyBlastsAtOnceShakeTheCamera() {
		using var play = new Play();
		play.EnterLevel();
		// Unit types above 2 are treated as vehicles.
		Func<UnitEnemy[]> vehicles = () => Lv.Units.Where(u => u.UnitType > 2).ToArray();
		Assert.True(play.Until(() => vehicles().Length >= 4, 6000, () => { if (Lv.WaveOpen) play.Do("press Button_Wave"); }));
		// Four vehicles blown up at once, as the towers' hits do it (three would not do).
		foreach (UnitEnemy u in vehicles().Take(4)) u.SendMessage("SubHealthUnitEnemy", u.HealthCurrent);
		Transform cam = Camera.main.transform;
		var ys = new System.Collections.Generic.HashSet<float>();
		// With a condition that is never true, Until just runs 90 frames, recording the camera's y
		// at each.
		play.Until(() => false, 90, () => ys.Add(cam.position.y));
		Assert.True(ys.Count > 10);
		// The shake keeps y within 24 ± 0.6 and leaves x at 32.
		Assert.All(ys, y => Assert.InRange(y, 23.4f, 24.6f));
		Assert.Equal(32, cam.position.x);
	}

	[Fact]
	public void ATappedTowerShowsItsPanelToUpgradeSellActivateAndPickTargets() {
		using var play = new Play();
		play.EnterLevel();
		Tower t = Gun(play);
		play.Tap(230, 420);
		string show = play.Do("show");
		// A fresh machine gun sells for 14 (20 × 0.7), and its upgrade costs 20.
		foreach (string l in new[] { "labelTowerName: Machine gun", "labelSale: Sell 14 $", "labelUpgrade: Upgrade 20 $", "labelActivate: HELLFIRE 100%",
			"labelTowerInfo: Power 10 > 20 | Fire range 180 > 198 | Upgrade time 4 sec", "button Button_Upgrade enabled", "button Button_Sale enabled",
			"button Button_Activate enabled", "button Button_Strong enabled" })
			Assert.Contains(l, show);
		play.Do("press Button_Weak");
		// Weak mode stores 3 as the tower's search type.
		Assert.Equal(3, t.typeSearchTarget);
		Assert.Equal("VOICE_WEAK_TARGET", Runtime.Sounds.Last());
		Assert.NotEqual(Play.Get<tk2dTextMesh>("labelNearest").color, Play.Get<tk2dTextMesh>("labelWeak").color);
		// Upgrade: paid, the panel closes, the tower counts its 4 s and comes back stronger.
		play.Do("press Button_Upgrade");
		// The upgrade's 20 leaves 310.
		Assert.Equal(310, Play.Money);
		Assert.False(play.Shown("Button_Sale"));
		// 200 frames are fewer than 4 × 72 = 288, so the upgrade is still counting.
		play.Do("frames 200");
		Assert.EndsWith("%", Label(t));
		Assert.True(play.Until(() => Label(t) == "", 200));
		Assert.Contains("VOICE_UPDATE_COMPLETE", Runtime.Sounds);
		play.Tap(230, 420);
		Assert.Contains("labelTowerInfo: Power 20 > 40 | Fire range 198 > 217 | Upgrade time 8 sec", play.Do("show"));
		// HELLFIRE: the panel closes, the tower fires faster and harder.
		play.Do("press Button_Activate", "frames 1");
		Assert.False(play.Shown("Button_Sale"));
		Assert.True(t.isEnableAbility);
		// HELLFIRE lowers the fire interval while the upgraded power of 40 stays.
		Assert.True(t.FireInterval < 5 && t.PowerCurrent == 40);
		play.Tap(230, 420);
		Assert.Contains("labelActivate: HELLFIRE 0%", play.Do("show"));
		Assert.False(Play.Get<tk2dButton>("Button_Activate").enabled);
		// A tower built while the panel is open closes it; each tower's tap opens its own.
		play.Build(1, 370, 360);
		play.Do("frames 3");
		Assert.False(play.Shown("Button_Sale"));
		play.Tap(370, 360);
		Assert.Contains("labelTowerName: Rocket launcher", play.Do("show"));
		play.Tap(600, 300);
		play.Tap(230, 420);
		Assert.Contains("labelTowerName: Machine gun", play.Do("show"));
		// Sold for 70% of what it cost: (20 + 20) x 0.7.
		play.Do("press Button_Sale", "frames 1");
		// The rocket launcher took 50, leaving 260, and the sale returns 28, giving 288.
		Assert.Equal(288, Play.Money);
		Assert.Single(Lv.Towers);
		Assert.False(play.Shown("Button_Sale"));
	}

	[Theory]
	[InlineData("Nearest")]
	[InlineData("Strong")]
	[InlineData("Weak")]
	public void TargetModes_TheTowerHitsTheUnitItsModePicks(string mode) {
		using var play = new Play();
		play.EnterLevel();
		Tower t = Gun(play);
		play.Tap(230, 420);
		play.Do("press Button_" + mode);
		play.Tap(600, 600);
		Assert.False(play.Shown("Button_Sale"));
		play.Do("press Button_Wave");
		int shots = 0, choices = 0;
		// Each step ranks the units within FireRadius so the mode's pick ranks highest (nearer,
		// more health or less health), keeping their health. After one Runtime.Frame, if
		// FireCounter moved, exactly one unit must have lost health and it must hold the top rank.
		// Shots where every rank ties don't count as choices, and five real choices are needed.
		Assert.True(play.Until(() => choices >= 5, 6000, () => {
			if (Lv.WaveOpen) play.Do("press Button_Wave");
			var rank = Lv.Units.Where(u => (u.centerFloat - t.centerFloat).magnitude <= t.FireRadius).ToDictionary(u => u,
				u => mode == "Nearest" ? -(u.centerFloat - t.centerFloat).magnitude : mode == "Strong" ? u.HealthCurrent : -u.HealthCurrent);
			var health = rank.Keys.ToDictionary(u => u, u => u.HealthCurrent);
			int fired = t.FireCounter;
			Runtime.Frame();
			if (t.FireCounter == fired) return;
			UnitEnemy hit = Assert.Single(rank.Keys, u => u.HealthCurrent < health[u]);
			Assert.Equal(rank.Values.Max(), rank[hit]);
			shots++;
			if (rank.Values.Distinct().Count() > 1) choices++;
		}), shots + " shots, " + choices);
		Assert.Contains(Runtime.Sounds, s => s.StartsWith("SOUND_RICOCHET"));
	}

	[Fact]
	public void UpgradeAndSale_PricesDoubleStagesTakeLongerAndSaleReturns70Percent() {
		using var play = new Play();
		play.EnterLevel();
		Tower t = Gun(play);
		int money = 330, paid = 20;
		for (int stage = 0; stage < 3; stage++) {
			// The price is 20, 40, then 80, and the time is 4, 8, then 16 seconds.
			int price = 20 << stage, seconds = 4 << stage;
			play.Tap(230, 420);
			string show = play.Do("show");
			// The sale is 70% of everything paid, using integer division.
			Assert.Contains($"labelSale: Sell {paid * 7 / 10} $", show);
			Assert.Contains($"labelUpgrade: Upgrade {price} $", show);
			Assert.Contains($"Upgrade time {seconds} sec", show);
			play.Do("press Button_Upgrade");
			Assert.Equal(money -= price, Play.Money);
			paid += price;
			// seconds x 30 fixed frames of 0.04 s, at 60 frames a second
			play.Do($"frames {seconds * 72 - 10}");
			Assert.NotEqual("", Label(t));
			Assert.True(play.Until(() => Label(t) == "", 20));
		}
		play.Tap(230, 420);
		string full = play.Do("show");
		// After three upgrades, 20 + 20 + 40 + 80 = 160 has been paid, and 160 × 0.7 = 112.
		Assert.Contains("labelTowerInfo: Power 80 | Fire range 239 | Upgrade full", full);
		Assert.Contains("button Button_Upgrade disabled", full);
		Assert.Contains("labelSale: Sell 112 $", full);
		// The disabled upgrade button charges nothing.
		play.Do("press Button_Upgrade");
		Assert.Equal(money, Play.Money);
		play.Do("press Button_Sale");
		Assert.Equal(money + 112, Play.Money);
	}

	[Fact]
	public void Hellfire_RunsItsSixSecondsThenRechargesBeforeItCanRunAgain() {
		using var play = new Play();
		play.EnterLevel();
		Tower t = Gun(play);
		play.Tap(230, 420);
		play.Do("press Button_Activate");
		// Activating sets the interval to 1 and doubles the power to 20.
		Assert.Equal((1, 20f), (t.FireInterval, t.PowerCurrent));
		play.Tap(230, 420);
		// 150 fixed frames of 0.04 s
		play.Do("frames 350");
		Assert.True(t.isEnableAbility);
		Assert.Equal("labelActivate: HELLFIRE 0%", play.Do("show").Split('\n').Single(l => l.StartsWith("labelActivate")));
		play.Do("frames 20");
		// Twenty frames later the interval and power are back to 5 and 10.
		Assert.Equal((5, 10f), (t.FireInterval, t.PowerCurrent));
		Assert.False(Play.Get<tk2dButton>("Button_Activate").enabled);
		// then 750 fixed frames to recharge, the panel counting up
		play.Do("frames 900");
		Assert.InRange(int.Parse(Play.Text("labelActivate").Substring(9).TrimEnd('%')), 40, 60);
		Assert.False(Play.Get<tk2dButton>("Button_Activate").enabled);
		// A press during the recharge is ignored.
		play.Do("press Button_Activate");
		Assert.False(t.isEnableAbility);
		// About 900 frames remain, which fits in the 920 allowed.
		Assert.True(play.Until(() => Play.Get<tk2dButton>("Button_Activate").enabled, 920));
		Assert.Equal("HELLFIRE 100%", Play.Text("labelActivate"));
		play.Do("press Button_Activate");
		Assert.True(t.isEnableAbility);
	}
}
