/*
 * Switches the dialog between a waiting state and a finished state. Wait hides OKButton and shows
 * and plays the KuruKuru animation. Any other CommunicationType restores OKButton and hides and
 * stops KuruKuru.
 */
using UnityEngine;

public class BriterenAccountDialog : MonoBehaviour
{
	public GameObject OKButton;
	public GameObject KuruKuru;

	public enum CommunicationType
	{
		/// <summary>通信待機状態</summary>
		Wait=0,

		/// <summary> 成功 </summary>
		Success=1,

		/// <summary> 失敗 </summary>
		Failed=2,

		/// <summary> システムエラー </summary>
		Error=3,
	};

	public void UpdateCommunication( CommunicationType _type )
	{
		if( _type == CommunicationType.Wait )
		{
			OKButton.active = false;
			KuruKuru.active = true;
			KuruKuru.GetComponent<Animation>().Play();
		}
		else
		{
			OKButton.active = true;
			KuruKuru.active = false;
			KuruKuru.GetComponent<Animation>().Stop();

			switch( _type )
			{
				case CommunicationType.Success:
					break;

				case CommunicationType.Failed:
					break;

				case CommunicationType.Error:
					break;
			}
		}
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void TapClose()
	{
		// Taps are ignored while OKButton is hidden, that is, while UpdateCommunication was last
		// called with Wait.
		if (OKButton.active == false)
		{
			return;
		}
	}
}

// End of file
