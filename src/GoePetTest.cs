/*
 * Tests pet avatar loading. Start runs petLoad, which waits 15 seconds and then creates an empty
 * pet avatar named petABC with this object, at (0, 1, 5), and waits for that creation coroutine to
 * end. It then looks the avatar up, keeps it for 5 seconds, destroys it and releases this object's
 * asset bundle objects. The other two coroutines follow the same steps with different waits: one
 * polls CheckAvatar every frame, and the other destroys the avatar after a single frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//ペット生成テテト
public class GoePetTest : MonoBehaviour
{
    /// <summary>
    /// Pet id passed to CreatePetEmptyAvatar by all three coroutines.
    /// </summary>
    public int petId = 2500000;

    void Start()
    {
        StartCoroutine(petLoad());
    }

    void Update()
    {

    }

    IEnumerator petLoad()
    {
        yield return new WaitForSeconds(15);

        Debug.Log("petLaod() start");

        // Yielding on the nested coroutine stops here until creation has finished, so the
        // GetAvatar lookup below runs against the created avatar.
        yield return StartCoroutine(GoeAvatarManager.Instance.CreatePetEmptyAvatar(this.gameObject, "petABC", petId, new Vector3(0, 1, 5), Quaternion.identity));

        var ava = GoeAvatarManager.Instance.GetAvatar("petABC", true);

        yield return new WaitForSeconds(5);

        GoeAvatarManager.Instance.DestroyAvatar("petABC");

        BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject);

        Debug.Log("petLaod() end");
    }

    IEnumerator petLoad2()
    {
        yield return new WaitForSeconds(15);

        Debug.Log("petLaod() start");

        // This creation is started without yielding on it, so it runs alongside this coroutine;
        // the loop below is what waits for it.
        StartCoroutine(GoeAvatarManager.Instance.CreatePetEmptyAvatar(this.gameObject, "petABC", petId, new Vector3(0, 1, 5), Quaternion.identity));

        // Polls at each frame end until the manager reports an avatar named petABC; creation runs
        // on its own here.
        while (!GoeAvatarManager.Instance.CheckAvatar("petABC"))
        {
            yield return new WaitForEndOfFrame();
        }

        var ava = GoeAvatarManager.Instance.GetAvatar("petABC", true);

        yield return new WaitForSeconds(5);

        GoeAvatarManager.Instance.DestroyAvatar("petABC");

        BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject);

        Debug.Log("petLaod() end");
    }


    IEnumerator petLoad3()
    {
        yield return new WaitForSeconds(15);

        Debug.Log("petLaod() start");

        StartCoroutine(GoeAvatarManager.Instance.CreatePetEmptyAvatar(this.gameObject, "petABC", petId, new Vector3(0, 1, 5), Quaternion.identity));

        // Only one frame passes between starting creation and the destroy call, so creation may
        // not have finished when DestroyAvatar runs.
        yield return new WaitForEndOfFrame();

        GoeAvatarManager.Instance.DestroyAvatar("petABC");

        BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject);

        Debug.Log("petLaod() end");
    }
}
