/*
 * Registry of skill managers and particle managers by ID, used for lookups by ID or name and for
 * stopping or removing everything at once. The allTimeStop flag is shared state: a particle
 * manager added while it is set is put into the time stop on arrival. Name lookups for particles
 * and skills go through matchName, which ignores any prefix up to the last colon and accepts a "("
 * suffix. Bulk loops run over copies of the maps wherever the calls may change them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スキルとパーティクルの一覧. Every BriterenSkillManager2 registers here under its object's
/// instance ID (id2sm) and every BriterenParticleManager under its own ID, so that skills can find
/// the character, avatar or effect behind an ID, and the battle can stop or remove them all.
/// </summary>
public class GoeSkillPoolManager : MonoBehaviour
{
	public enum ParticleStopMode {
		FadeOut,
		Delete,
	}

	public Dictionary<int, BriterenSkillManager2> id2sm = new Dictionary<int, BriterenSkillManager2>();
	private Dictionary<int, BriterenParticleManager> id2pm = new Dictionary<int, BriterenParticleManager>();
	private bool allTimeStop = false;

	private static GoeSkillPoolManager instance = null;

	public static GoeSkillPoolManager Instance {
		get {
			if (instance == null) {
				// With no Awake run yet, the first access searches the scene; OnDestroy clears the
				// reference only if it points to this object.
				instance = FindObjectOfType(typeof(GoeSkillPoolManager)) as GoeSkillPoolManager;
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null) instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public BriterenSkillManager2 GetSkillManager(int id)
	{
		BriterenSkillManager2 sm;
		// Entries whose object is destroyed stay in the map, but lookups return null for them.
		if (id2sm.TryGetValue(id, out sm) && sm) {
			return sm;
		}
		return null;
	}

	// オブジェクト名から探す.
	public BriterenSkillManager2 GetSkillManager(string name)
	{
		// This is a linear scan with an exact name match that returns the first hit in map order,
		// unlike the prefix-tolerant matchName.
		foreach (BriterenSkillManager2 sm in id2sm.Values) {
			if (sm && sm.myGameObject.name == name) {
				return sm;
			}
		}
		return null;
	}

	public NorvaLixController2 GetBattleController(int id)
	{
		BriterenSkillManager2 sm = GetSkillManager(id);
		return sm ? sm.GetBattleController() : null;
	}

	public BriterenAvatar GetAvatar(int id)
	{
		BriterenSkillManager2 sm = GetSkillManager(id);
		return sm ? sm.GetAvatar() : null;
	}

	//------------------------------------------------------------------
	// パーティクル.
	//------------------------------------------------------------------
	public void AddParticleManager(BriterenParticleManager pm)
	{
		id2pm[pm.GetID()] = pm;
		// A late arrival joins a time stop that is already running.
		if (allTimeStop) pm.SetHomuraTimeStop();
	}

	public void RemoveParticleManager(BriterenParticleManager pm)
	{
		id2pm.Remove(pm.GetID());
	}

	public BriterenParticleManager GetParticleManager(int id)
	{
		BriterenParticleManager pm;
		if (id2pm.TryGetValue(id, out pm) && pm) {
			return pm;
		}
		return null;
	}

	// 名前で指定したパーティクルを止める.
	public void RemoveParticleManager(string name, ParticleStopMode mode)
	{
		// A copy of the values is walked, so the map can change while particles are destroyed or
		// faded.
		foreach (BriterenParticleManager pm in new List<BriterenParticleManager>(id2pm.Values)) {
			if (pm && matchName(pm.gameObject.name, name)) {
				if (mode == ParticleStopMode.Delete) {
					pm.ForceDestroyParticle();
				} else {
					pm.RunFadeOut();
				}
			}
		}
	}

	//------------------------------------------------------------------
	// スキル.
	//------------------------------------------------------------------
	private static bool matchName(string objName, string name)
	{
		// Example: objName "Fire(Clone)" and name "skills:Fire" reduce to "Fire" and match through
		// the "Fire(" prefix, while "Fire2" does not match; an empty name matches nothing.
		if (string.IsNullOrEmpty(name)) return false;
		int colon = name.LastIndexOf(':');
		if (colon >= 0) name = name.Substring(colon + 1);
		return objName == name || objName.StartsWith(name + "(");
	}

	private List<GoeSkill2> allSkills()
	{
		List<GoeSkill2> list = new List<GoeSkill2>();
		foreach (BriterenSkillManager2 sm in new List<BriterenSkillManager2>(id2sm.Values)) {
			if (sm) list.AddRange(sm.GetSkills());
		}
		return list;
	}

	// 名前で指定したスキルを終わらせる. instantでなければ実行中の要素に終了処理をさせる.
	public void RemoveSkillsByName(List<string> names, bool instant)
	{
		// Each skill is ended at most once, on its first matching name.
		foreach (GoeSkill2 sk in allSkills()) {
			foreach (string n in names) {
				if (sk && matchName(sk.myGameObject.name, n)) {
					sk.EndSkill();
					break;
				}
			}
		}
		// Only with instant are particles of these names deleted at once; otherwise they are left
		// as they are.
		if (instant) {
			foreach (string n in names) {
				RemoveParticleManager(n, ParticleStopMode.Delete);
			}
		}
	}

	public void RemoveSkillsBySkillManager(BriterenSkillManager2 sm, List<string> names)
	{
		if (sm == null) return;
		foreach (GoeSkill2 sk in sm.GetSkills()) {
			foreach (string n in names) {
				// Unlike the by-name removal, entries here are not checked for destruction before
				// their name is read.
				if (matchName(sk.myGameObject.name, n)) {
					sk.EndSkill();
					break;
				}
			}
		}
	}

	public void DeleteAllSkillAndParticle()
	{
		foreach (GoeSkill2 sk in allSkills()) {
			if (sk) sk.EndSkill();
		}
		// Particles are force-destroyed and the map is emptied, while the skill manager map is
		// left as it is.
		foreach (BriterenParticleManager pm in new List<BriterenParticleManager>(id2pm.Values)) {
			if (pm) pm.ForceDestroyParticle();
		}
		id2pm.Clear();
	}

	// 弾(Bullet)がまだ場にあるか.
	public bool CheckExistBulletObject()
	{
		foreach (BriterenSkillManager2 sm in id2sm.Values) {
			if (sm == null) continue;
			NorvaLixController2 bc = sm.GetBattleController();
			// A bullet counts only while its controller has unit type Bullet and is still running.
			if (bc && bc.myUnitType == NorvaLix.UnitType.Bullet && bc.IsRunning()) {
				return true;
			}
		}
		return false;
	}

	//------------------------------------------------------------------
	// 停止.
	//------------------------------------------------------------------
	public void AllHitStop(float time)
	{
		// A timed hit stop reaches every live manager of both kinds; time stops instead last until
		// EndAllTimeStop.
		foreach (BriterenSkillManager2 sm in id2sm.Values) {
			if (sm) sm.StartHitStop(time);
		}
		foreach (BriterenParticleManager pm in id2pm.Values) {
			if (pm) pm.SetTimeStop(time);
		}
	}

	public void StartAllTimeStop()
	{
		allTimeStop = true;
		foreach (BriterenSkillManager2 sm in id2sm.Values) {
			if (sm) sm.StartHomuraTimeStop();
		}
		foreach (BriterenParticleManager pm in id2pm.Values) {
			if (pm) pm.SetHomuraTimeStop();
		}
	}

	public void EndAllTimeStop()
	{
		allTimeStop = false;
		foreach (BriterenSkillManager2 sm in id2sm.Values) {
			if (sm) sm.EndHomuraTimeStop();
		}
		foreach (BriterenParticleManager pm in id2pm.Values) {
			if (pm) pm.ResetHomuraTimeStop();
		}
	}
}
