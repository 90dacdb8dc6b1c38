/*
 * Keeps the battle's stage counters (enemy HP, gold, kicks, crowns, boxes) in private fields and
 * copies each one into its label or gauge whenever it changes. Init sets every counter at battle
 * start, NextWave refills HP to the new wave's total and either keeps or resets kicks and crowns,
 * and each Set or Add method changes one counter and redraws only its own widget. Every widget
 * reference is optional, and a null one just skips that display.
 */
using UnityEngine;
using NorvaLix;

/// <summary>
/// 戦闘中のステージ情報: the wave's enemy HP gauge, the gold picked up, the kick (shot) count,
/// the crowns (stage coins or tiaras) picked up of those put out, the drop boxes, and an extra
/// message line.
/// </summary>
public class NorvaLixStageGUI : NorvaLixGUIBase
{
	public UISlider hpGauge;
	public UILabel hpLabel;
	public UILabel coinLabel;
	public UILabel kickLabel;
	public UILabel crownLabel;
	public UILabel boxLabel;
	public UILabel exMessageLabel;
	// ティアラ時の王冠アイコン.
	public GameObject tiaraIcon;
	// 手前に出す時のZ.
	public float frontPanelZ = -100f;

	private long totalHp;
	private long nowHp;
	private long coin;
	private int kickCount;
	private int crownCount;
	private int crownMax;
	private int boxCount;
	private float backPanelZ;

	protected override void Awake()
	{
		// The Z the panel has in the scene is kept as the back position that SetPanelZ(false)
		// returns to.
		backPanelZ = transform.localPosition.z;
		base.Awake();
	}

	/// <summary>
	/// バトル開始時.
	/// </summary>
	public void Init(bool show, long total, long now, int coinValue, int kick, int crown, bool tiaraMode)
	{
		totalHp = total;
		nowHp = now;
		coin = coinValue;
		kickCount = kick;
		// Crowns picked up start at 0, and crown is the number put out, shown after the slash, for
		// example "0/3".
		crownCount = 0;
		crownMax = crown;
		// Boxes restart from zero only here; NextWave keeps counting them across waves.
		boxCount = 0;
		if (tiaraIcon) tiaraIcon.SetActive(tiaraMode);
		InvisibleExMessage();
		dispAll();
		if (show) ShowWindow(true);
	}

	/// <summary>
	/// 次のWave. 追加Waveなどではキック数と王冠を数え直す.
	/// </summary>
	public void NextWave(bool show, long total, int coinValue, int kick, int crown, bool resetKickAndCrown, bool tiaraMode)
	{
		totalHp = total;
		// A new wave starts with its enemies at full HP, so the gauge is drawn full.
		nowHp = total;
		if (resetKickAndCrown) {
			kickCount = kick;
			crownCount = 0;
		}
		// The maximum is replaced every wave even when the count is kept, so 2 crowns picked
		// against a new maximum of 5 shows "2/5".
		crownMax = crown;
		if (tiaraIcon) tiaraIcon.SetActive(tiaraMode);
		dispAll();
		if (show) ShowWindow(true);
	}

	public void SetPanelZ(bool front)
	{
		Vector3 p = transform.localPosition;
		p.z = front ? frontPanelZ : backPanelZ;
		transform.localPosition = p;
	}

	public void SetHp(long hp)
	{
		nowHp = hp;
		dispHp();
	}

	public void AddHp(long add)
	{
		// The sum is held between 0 and the wave's total: with 30 of 100 left, adding -50 gives 0
		// and adding 90 gives 100.
		nowHp = (long)Mathf.Clamp(nowHp + add, 0, totalHp);
		dispHp();
	}

	public void SetHeartZero()
	{
		nowHp = 0;
		dispHp();
	}

	public void SetCoin(long value)
	{
		coin = value;
		dispCoin();
	}

	public void AddCoin(long value)
	{
		coin += value;
		dispCoin();
	}

	public void SetCoinZero()
	{
		coin = 0;
		dispCoin();
	}

	public void SetKickCount(int count)
	{
		kickCount = count;
		DispKikCount();
	}

	public void AddKickCount()
	{
		kickCount++;
		DispKikCount();
	}

	public void DispKikCount()
	{
		if (kickLabel) kickLabel.text = kickCount.ToString();
	}

	public void SetCrownCount(int count)
	{
		crownCount = count;
		DispCrownCount();
	}

	public void AddCrownCount()
	{
		crownCount++;
		DispCrownCount();
	}

	public void DispCrownCount()
	{
		if (crownLabel) crownLabel.text = crownCount + "/" + crownMax;
	}

	public void AddBox(DropItemType type)
	{
		boxCount++;
		if (boxLabel) boxLabel.text = boxCount.ToString();
	}

	public void VisibleExMessage(int textId)
	{
		if (exMessageLabel == null) return;
		exMessageLabel.text = GoeDataTableManager.Instance.GetText(textId);
		exMessageLabel.gameObject.SetActive(true);
	}

	public void InvisibleExMessage()
	{
		if (exMessageLabel) exMessageLabel.gameObject.SetActive(false);
	}

	private void dispAll()
	{
		dispHp();
		dispCoin();
		DispKikCount();
		DispCrownCount();
		// The box count has no helper of its own, so its label is written here.
		if (boxLabel) boxLabel.text = boxCount.ToString();
	}

	private void dispHp()
	{
		// Casting to float before dividing keeps the fraction (250 of 1000 gives 0.25 rather than
		// 0), and a total of 0 shows an empty gauge instead of dividing by zero.
		if (hpGauge) hpGauge.sliderValue = totalHp > 0 ? (float)nowHp / totalHp : 0f;
		if (hpLabel) hpLabel.text = nowHp.ToString();
	}

	private void dispCoin()
	{
		if (coinLabel) coinLabel.text = coin.ToString();
	}
}
