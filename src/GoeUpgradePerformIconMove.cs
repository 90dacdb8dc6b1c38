/*
 * Slides the object along local x each fixed step until it settles at toPosition. The speed starts
 * at force in Play and changes by attenuation every step. When x goes past toPosition, the object
 * is moved back from its previous spot by the speed, and the speed is reversed after losing
 * boundAttenuation, so it bounces. It stops once the reversed speed is above -1. With
 * fastThrowFlag set, bounces are checked only after x has first dropped below toPosition.
 */
using UnityEngine;

public class GoeUpgradePerformIconMove : MonoBehaviour
{
    [SerializeField]
    public float toPosition;

    [SerializeField]
    public float force;

    [SerializeField]
    public float attenuation;

    [SerializeField]
    public float boundAttenuation;

    [SerializeField]
    public bool fastThrowFlag;

    public bool PlayFlag { get; set; }

    private float Accelerator { get; set; }

    private bool WorkFastThrowFlag { get; set; }

    public void Play()
    {
        PlayFlag = true;
        Accelerator = force;
        WorkFastThrowFlag = fastThrowFlag;
    }

    public void Stop()
    {
        PlayFlag = false;
    }

    void FixedUpdate()
    {
        if (PlayFlag)
        {
            Accelerator += attenuation;
            Vector3 position = transform.localPosition;
        	transform.localPosition = new Vector3(position.x + Accelerator, position.y, position.z);

            if (WorkFastThrowFlag)
            {
                if (transform.localPosition.x < toPosition)
                {
                    WorkFastThrowFlag = false;
                }
            }

            if (!WorkFastThrowFlag)
            {
                if (transform.localPosition.x > toPosition)
                {
                    //弾ませてーの
                    transform.localPosition = new Vector3(position.x - Accelerator, position.y, position.z);
                    // For example, speed 6 with boundAttenuation 1 becomes -5. Speed 1.5 becomes
                    // -0.5, which is above -1, so the object rests at toPosition - 0.5 and stops.
                    Accelerator = -(Accelerator - boundAttenuation);


                    if (Accelerator > -1.0f)
                    {
                        transform.localPosition = new Vector3(toPosition + Accelerator, position.y, position.z);
                        PlayFlag = false;
                    }
                }
            }
        }
    }

}
