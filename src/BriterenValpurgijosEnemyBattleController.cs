/*
 * Adds scenery motion and a death cleanup to an enemy. Every frame two gear transforms turn about
 * their x axis at their own speeds. After the base dead skill, the magic-square particle is
 * destroyed once its fade-out time has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// バルプルギスの救う者用
[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenValpurgijosEnemyBattleController")]
[ExecuteInEditMode]
public class BriterenValpurgijosEnemyBattleController : GoeEnemyBattleController2
{
    [SerializeField]
    private UnityEngine.Transform gearLarge;

    [SerializeField]
    private UnityEngine.Transform gearMiddle;

    [SerializeField]
    private BriterenParticleManager particleMagicSquare;

    /// <summary>
    /// Degrees per second; the middle gear's negative default turns it the opposite way at half
    /// speed.
    /// </summary>
    [SerializeField]
    private float speedGearLarge = 6.0f;

    [SerializeField]
    private float speedGearMiddle = -3.0f;
    private void Update()
    {
        RotateGear();
    }

    public override void GoDeadSkill()
    {
        base.GoDeadSkill();

        DisableMagicSquare();
    }

    private void DisableMagicSquare()
    {
        if (particleMagicSquare == null)
        {
            return;
        }

        // Waiting fadeOutTime lets the particle fade before ForceDestroyParticle removes it.
        StartCoroutine(WaitAndDestroy(particleMagicSquare.fadeOutTime));
    }

    private IEnumerator WaitAndDestroy(float wait)
    {
        yield return new WaitForSeconds(wait);

        particleMagicSquare.ForceDestroyParticle();
    }

    private void RotateGear()
    {
        // Scaling by Time.deltaTime makes the turn rate independent of frame rate: 6 × 0.016 s is
        // about 0.1 degrees per frame at 60 fps.
        Vector3 eulerAngleLarge = new Vector3(Time.deltaTime * speedGearLarge, 0.0f, 0.0f);
        Vector3 eulerAngleMiddle = new Vector3(Time.deltaTime * speedGearMiddle, 0.0f, 0.0f);

        gearLarge.transform.Rotate(eulerAngleLarge);
        gearMiddle.transform.Rotate(eulerAngleMiddle);
    }
}
