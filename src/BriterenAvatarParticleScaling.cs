/*
 * Keeps an avatar's particle effects matched to its world scale. Each Update divides the x of
 * `myTransform`'s world scale by `baseScale` and acts only when that ratio changes. With exactly
 * one group, every particle system in it is resized from its recorded base values. With several
 * groups, it picks the group whose `scaleSize` fits the ratio's band, stops all groups, then
 * activates and plays that one and deactivates the rest. `editorSetup` builds the groups and their
 * base values from child particle systems.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvatarParticleScaling")]
public class BriterenAvatarParticleScaling : MonoBehaviour {
	[System.Serializable]
	public class ParticleGroup {
		[System.Serializable]
		public class ParticleData
		{
			public float startSpeed;
			public float startSize;
			public float gravityModifier;
		}
		public string name;
		public ScaleSize scaleSize;
		public ParticleSystem[] myParticles;
		/// <summary>
		/// Parallel to `myParticles`: entry i holds the base values captured for `myParticles[i]`,
		/// and `AutoScaling` reads both arrays by the same index.
		/// </summary>
		public ParticleData[] pdatas;
		
		public void SetActive(bool sw)
		{
			if (myParticles != null) {
				for (int i = 0; i < myParticles.Length; i++) {
					ParticleSystem p = myParticles[i];
					if (p.gameObject.active != sw) {
						p.gameObject.active = sw;
					}
				}
			}
		}

		public void SetRendererLayer(int setlayer)
		{
			if (myParticles != null) {
				for (int i = 0; i < myParticles.Length; i++) {
					ParticleSystem p = myParticles[i];
					p.gameObject.layer = setlayer;
				}
			}
		}
		
		public void Stop()
		{
			for(int i=0;i<myParticles.Length;i++){
				myParticles[i].Stop();
				// Clearing removes particles already emitted, so none stay alive at the old size
				// or in a group being switched off.
				myParticles[i].Clear();
			}
		}
		
		public void EmissonOff(){
			for(int i=0;i<myParticles.Length;i++){
				myParticles[i].enableEmission = false;
				myParticles[i].enableEmission = false;
			}
		}
		public void EmissonON(){
			for(int i=0;i<myParticles.Length;i++){
				myParticles[i].enableEmission = true;
				myParticles[i].enableEmission = true;
			}
		}
		
		public void Play()
		{
			for(int i=0;i<myParticles.Length;i++){
				if(!myParticles[i].isPlaying){
					myParticles[i].Play();
				}
			}			
		}
		
		public void AutoScaling(float scl,bool realTimeScaling)
		{
			
			// Size and gravity scale linearly; speed scales by the square unless `realTimeScaling`
			// is set. Example: scl 0.5 gives size ×0.5 and speed ×0.25, or speed ×0.5 in real
			// time.
			float scal2 = scl * scl;
			if(realTimeScaling){
				scal2 = scl;
			}
			for(int i=0;i<myParticles.Length;i++){
				ParticleSystem ps = myParticles[i];
				float ss = pdatas[i].startSize * scl;
				ps.startSize = ss;
				float sp = pdatas[i].startSpeed * scal2;
				ps.startSpeed = sp;
				float gm = pdatas[i].gravityModifier * scl;
				ps.gravityModifier = gm;
			}
		}
	}
	
	/// <summary>
	/// Last ratio applied; `OnDisable` resets it to 0, so the next Update reapplies unless the
	/// ratio is also near 0.
	/// </summary>
	private float oldScale;
	private bool init;
	private bool autoScaling;
	
	public bool realTimeScaling;
	public enum ScaleSize
	{
		Scale100,
		Scale40,
		Scale20,
		Scale10,
	}
	public ParticleGroup[] myParticleGroup;
	public Transform myTransform;
	public float baseScale = 1.25f;
	
	[System.NonSerialized]
	private bool autoPlay = true;
	[System.NonSerialized]
	private int oldIndex = -1;
	
	void Awake()
	{
		oldIndex = -1;
		//自動拡大縮小かどうか
		if(myParticleGroup.Length == 1){
			autoScaling = true;
			autoPlay = true;
		}else{
			autoScaling = false;
		}
	}
	
	void Update()
	{
		updateScaling();
	}
	void Start()
	{

	}

	void OnDisable()
	{
		oldScale = 0;
		autoPlay = true;
		oldIndex = -1;
	}
	
	
	private void editorSetup()
	{
		myTransform = transform;
		
		List<ParticleGroup> pgroups = new List<ParticleGroup>();
		
		// Only direct children with a ParticleSystem start a group; their descendants join that
		// group.
		foreach (Transform trans in transform){
			ParticleSystem ps = trans.GetComponent<ParticleSystem>();
			if(ps){
				ParticleGroup pg = addParticleGroup(ps);
				pgroups.Add(pg);
			}			
		}
		myParticleGroup = new ParticleGroup[pgroups.Count];
		for(int i=0; i < pgroups.Count; i++){
			myParticleGroup[i] = pgroups[i];
		}
	}
	
	private ParticleGroup addParticleGroup(ParticleSystem ps)
	{
		ParticleGroup pg = new ParticleGroup();
		int i;
		
		List<ParticleSystem> plist = new List<ParticleSystem>();
		plist.Add (ps);
		// GetComponentsInChildren also returns ps itself, so it is skipped to keep it once, at
		// index 0.
		foreach(ParticleSystem ps2 in ps.GetComponentsInChildren<ParticleSystem>()){
			if(ps != ps2){
				plist.Add ( ps2);
			}
		}
		pg.myParticles = new ParticleSystem[plist.Count];
		for(int i2 = 0; i2 < plist.Count; i2++){
			pg.myParticles[i2] = plist[i2];
		}
		
		if (pg.myParticles != null) {
			pg.pdatas = new ParticleGroup.ParticleData[pg.myParticles.Length];
			for(i = 0; i < pg.myParticles.Length;i++){
				ParticleSystem ps2 = pg.myParticles[i];
				// Playback is left to `updateScaling`'s Play calls. The base values read here are
				// whatever the system holds at setup time.
				ps2.playOnAwake = false;
				ParticleGroup.ParticleData pd = new ParticleGroup.ParticleData();
				pd.startSpeed = ps2.startSpeed;
				pd.startSize = ps2.startSize;
				pd.gravityModifier = ps2.gravityModifier;
				pg.pdatas[i] = pd;
			}
		}
		
		pg.name = ps.name;
		ScaleSize ss = ScaleSize.Scale100;
		// The band comes from the child's exact name; any other name means Scale100.
		if(ps.name == "40"){
			ss = ScaleSize.Scale40;
		}else if(ps.name == "20"){
			ss = ScaleSize.Scale20;
		}else if(ps.name == "10"){
			ss = ScaleSize.Scale10;
		}
		pg.scaleSize = ss;
		return pg;
	}

	public void SetRendererLayer(int setlayer) {
		if (myParticleGroup != null) {
			for (int i = 0; i < myParticleGroup.Length; i++) {
				ParticleGroup p = myParticleGroup[i];
				p.SetRendererLayer(setlayer);
			}
		}
	}
	
	
	private void updateScaling()
	{
		if(myTransform == null){
			return;
		}
		if(myParticleGroup==null){
			return;
		}
		
		float s = myTransform.lossyScale.x;
		// Example: lossyScale.x 0.5 with baseScale 1.25 gives scl 0.4.
		float scl = s / baseScale;
		if(Mathf.Approximately(scl,oldScale))
		{
			return;
		}
		
		int setIndex = -1;
		float scl2 = 1.0f;
		//拡大率に合わせてエフェクトを切り替える
		for(int i=0;i<myParticleGroup.Length;i++){
			if(autoScaling){
				//一つずつ自動拡大縮小
				if(!realTimeScaling){
					myParticleGroup[i].Stop();
					autoPlay = true;
				}
				myParticleGroup[i].AutoScaling(scl,realTimeScaling);
			}else{
				//10,20,40,100を切り替える
				if(scl <= 0.1f){
					if(myParticleGroup[i].scaleSize == ScaleSize.Scale10){
						setIndex = i;
						scl2 = 0.1f;
					}
				}else if(scl <= 0.3f){
					if(myParticleGroup[i].scaleSize == ScaleSize.Scale20){
						setIndex = i;
						scl2 = 0.2f;
					}
				}else if(scl <= 0.6f){
					if(myParticleGroup[i].scaleSize == ScaleSize.Scale40){
						setIndex = i;
						scl2 = 0.4f;
					}

				}else{
					if(myParticleGroup[i].scaleSize == ScaleSize.Scale100){
						setIndex = i;
						scl2 = 1.0f;
					}
				}
			}
		}
		if(!autoScaling){
			if(setIndex >= 0 && oldIndex != setIndex){
				oldIndex = setIndex;
				//変わっていたら一度消して 新しい物を有効にする
				for(int i=0;i<myParticleGroup.Length;i++){
					myParticleGroup[i].Stop();
				}
				
				if(setIndex < myParticleGroup.Length){
					ParticleGroup newParticle = myParticleGroup[setIndex];
					newParticle.SetActive(true);
					newParticle.Play();
					if(realTimeScaling){
						// Rescales relative to the group's nominal size, passing false, so speed
						// is squared. Example: scl 0.5 in the Scale40 band gives 0.5/0.4 = 1.25,
						// so size ×1.25 and speed ×1.5625.
						myParticleGroup[setIndex].AutoScaling(scl / scl2,false);
					}
				}
				for(int i=0;i<myParticleGroup.Length;i++){
					if(i != setIndex){
						//古いものを無効にする
						myParticleGroup[i].SetActive(false);
					}
				}
			}else if(setIndex >= 0 && realTimeScaling){
				// Same group as before, so only its size is refreshed for the new ratio.
				myParticleGroup[setIndex].AutoScaling(scl / scl2,false);
			}
		}else{
			if(autoPlay){
				{
					if(myParticleGroup.Length >= 1){
						ParticleGroup newParticle = myParticleGroup[0];
						newParticle.SetActive(true);
						newParticle.Play();
					}
				}
				autoPlay = false;
			}
		}
		// Stored even when no group matched, so an unchanged scale is not re-evaluated.
		oldScale = scl;
	}
	
	/// <summary>
	/// `oldIndex` is unchanged, so a stopped band group plays again only after a switch to another
	/// group or after re-enabling.
	/// </summary>
	public void Stop()
	{
		if(myParticleGroup==null){
			return;
		}
		for (int i = 0; i < myParticleGroup.Length; i++) {
			myParticleGroup[i].Stop();
		}
	}
	/// <summary>
	/// Only emission is toggled; particles already alive keep running.
	/// </summary>
	public void EmissonOff()
	{
		if(myParticleGroup==null){
			return;
		}
		for (int i = 0; i < myParticleGroup.Length; i++) {
			myParticleGroup[i].EmissonOff();
		}
	}
	public void EmissonON()
	{
		if(myParticleGroup==null){
			return;
		}
		for (int i = 0; i < myParticleGroup.Length; i++) {
			myParticleGroup[i].EmissonON();
		}
	}
}
