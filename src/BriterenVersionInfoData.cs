/*
 * Collects version rows for serialization. Init resets everything and stores the Unity and major
 * version, Add appends rows to a private work list, SetMD5Hash stores a hash, and Encode copies
 * the work list into the public tableDatas array. Call Init first, since it clears the hash and
 * the rows. Call Encode last, since Add alone does not touch tableDatas.
 */
using UnityEngine;
using System.Collections.Generic;

public class BriterenVersionInfoData : MonoBehaviour
{
	public string unityVersion;
	public int majorVersion;
	public string md5Hash;
	public BriterenVersionInfoColumnData[] tableDatas;

	//作業用
	private List<BriterenVersionInfoColumnData> workDatas = new List<BriterenVersionInfoColumnData>();

	public void Clear()
	{
		this.unityVersion = string.Empty;
		this.majorVersion = 1;
		this.md5Hash = string.Empty;
		this.tableDatas = null;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init( string uversion, int mversion )
	{
		this.Clear();
		this.unityVersion = uversion;
		this.majorVersion = mversion;
		workDatas.Clear();
	}

	/// <summary>
	/// 追加
	/// </summary>
	public void Add( string pname, int pversion, int ptype )
	{
		BriterenVersionInfoColumnData data = new BriterenVersionInfoColumnData();
		data.patchName = pname;
		data.patchVersion = pversion;
		data.patchType = ptype;
		
		workDatas.Add( data );
	}

	/// <summary>
	/// MD5ハッシュを設定
	/// </summary>
	public void SetMD5Hash( string hash )
	{
		this.md5Hash = hash;
	}

	/// <summary>
	/// Prefab化する
	/// </summary>
	public void Encode()
	{
		Debug.Log( "==================== Encode version_info prefab ==========================" );

		// With no rows, Encode only warns and leaves tableDatas as Init left it, which is null.
		if (this.workDatas.Count == 0) {
			Debug.LogWarning( "データが読み込めません！" );
			return;
		}

		BriterenVersionInfoColumnData[] newDatas = new BriterenVersionInfoColumnData[this.workDatas.Count];

		for (int i = 0; i < this.workDatas.Count; i++)
		{
			newDatas[i] = this.workDatas[i];
		}

		this.tableDatas = newDatas;
		Debug.Log( "==================== Encode Complete!! ========================" );
	}
}

/// <summary>
/// Serializable so Unity can store tableDatas entries in the component.
/// </summary>
[System.Serializable]
public class BriterenVersionInfoColumnData
{
	public string patchName;
	public int patchType;
	public int patchVersion;
}

// End of file
