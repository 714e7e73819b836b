// Stand-in for the ShockWave camera effect (ShockWave): one shared instance; StartIt logs the wave
// with Debug.Log and nothing is drawn.
using UnityEngine;

public class ShockWave
{
    private static readonly ShockWave instance = new ShockWave();

    public static ShockWave Get()
    {
        return instance;
    }

    public void StartIt(Vector3 position, float maxRadius, float speed, float amplitude, float size)
    {
        Debug.Log("[ShockWave] StartIt at " + position + " radius " + maxRadius + " speed " + speed + " amplitude " + amplitude + " size " + size);
    }
}
