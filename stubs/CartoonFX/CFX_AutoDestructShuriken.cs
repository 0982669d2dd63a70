// Stand-in for Cartoon FX's CFX_AutoDestructShuriken as the game modified it (PoolHandle): once its
// particles have played (particleLifetime seconds of scaled time) it goes back to PoolHandle, or is
// destroyed when it has no pool. Compiled into the game (it names the game's ObjectPool).
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public ObjectPool PoolHandle;
    // Host-filled: how long the particle system plays.
    public float particleLifetime = 1f;

    private float age;

    private void OnEnable()
    {
        age = 0f;
    }

    private void Update()
    {
        age += Time.deltaTime;
        if (age < particleLifetime)
        {
            return;
        }
        if (PoolHandle != null)
        {
            PoolHandle.Release(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
