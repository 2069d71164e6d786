/*
 * Gives a released heart piece a random, mostly downward kick and spin. It then polls the renderer
 * every VisibilityCheckDuration, and once the piece is no longer visible after MinDuration it
 * reports to its heart and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FallingHeartPiece : MonoBehaviour
{
    Renderer mRenderer;
    public FallApartHeart HeartParent = null;
    public float ImpulseForceStrength;
    public float ImpulseTorqueStrength;
    float mElapsed = 0f;
    public float MinDuration = 0.2f;
    public float VisibilityCheckDuration = 0.15f;
    public bool DestroyOnNotVisible = true;
    /// <summary>
    /// Is set by InitializeRigidBody so that Start does not apply the impulse twice.
    /// </summary>
    bool mInit = false;    

    void Awake()
    {        
    }

    // Use this for initialization
    void Start()
    {
        mRenderer = GetComponent<Renderer>();
        if (!mInit) InitializeRigidBody();
        StartCoroutine(PerformVisibilityCheck());
    }

    System.Collections.IEnumerator PerformVisibilityCheck()
    {
        while (true)
        {
            yield return new WaitForSeconds(VisibilityCheckDuration);
            if (mElapsed > MinDuration && DestroyOnNotVisible && !mRenderer.isVisible)
            {
                if (HeartParent) HeartParent.OnPieceDestroyed(this);
                Destroy(gameObject);
                yield break;
            }
            // Adds one frame's delta per check, not the wait; at 60 fps this passes 0.2 after
            // about 13 checks.
            mElapsed += Time.deltaTime;
        }
    }

    public void InitializeRigidBody()
    {
        Rigidbody rb = rigidbody;
        Asserts.Assert(rb);
        Vector3 forceDir = Physics.gravity;
        forceDir.Normalize();
        // Tilts the gravity direction by a random offset of length 0.25, so after renormalizing
        // the kick stays within about 15 degrees of straight down.
        forceDir += Random.onUnitSphere * 0.25f;
        forceDir.Normalize();
        rb.AddForce(forceDir * ImpulseForceStrength, ForceMode.Impulse);
        Vector3 torqueDir = forceDir + Random.onUnitSphere;
        torqueDir.Normalize();
        rb.AddTorque(torqueDir * ImpulseTorqueStrength, ForceMode.Impulse);
        mInit = true;
    }
}
