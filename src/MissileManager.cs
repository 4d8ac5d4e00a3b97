/*
 * Spawns a missile prefab under this object, maps a world origin into its plane relative to the
 * main camera, and passes it the arrival callback. It returns false only when no prefab is given.
 */
using System;
using UnityEngine;

namespace Landetor
{
  public class MissileManager : MonoBehaviour
  {
    public bool CreateMissile(Missile prefab, Vector3 origin, Missile.MissileCallback callback)
    {
      if (!((UnityEngine.Object) prefab != (UnityEngine.Object) null))
        return false;
      Missile missile = UnityEngine.Object.Instantiate<Missile>(prefab, this.transform, false);
      // World x and z minus the camera's x and z become the missile's x and y. For example, origin
      // (5,0,8) with the camera at (2,10,3) gives (3,5,0).
      missile.transform.position = new Vector3(origin.x - Camera.main.transform.position.x, origin.z - Camera.main.transform.position.z, 0.0f);
      missile.Initialize(callback);
      return true;
    }

    public void Shutdown()
    {
    }
  }
}
