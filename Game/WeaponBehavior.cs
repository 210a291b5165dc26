/*
 * Base behavior that Weapon calls for init, shooting, destruction and steering. Each virtual
 * method here does nothing or returns null, zero or false, for subclasses to override. Awake adds
 * a Destroyer component and caches the sibling Weapon and the main camera's transform.
 */
using UnityEngine;

public class WeaponBehavior : MonoBehaviour
{
    public float damage = 1.0f;
	
    protected Destroyer m_destroyer;
    protected Weapon m_weapon;

    private Transform cameraTransform;
    public float particleOffsetOnDir = 0.1f;

    public Weapon weapon
    {
        get
        {
            return m_weapon;
        }
    }
	
    // Use this for initialization
    private void Awake()
    {
        m_destroyer = gameObject.AddComponent<Destroyer>();
        m_weapon = gameObject.GetComponent<Weapon>();

        // Cached once in Awake, so CameraDirection() keeps using this camera even if another
        // becomes main later.
        cameraTransform = Camera.main.transform;
    }

    public virtual Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
    {
        return null;
    }

    public virtual void Destroy()
    {
    }

    public virtual void Shotting(Vector3 dir, Vector3 pos, bool isSniperMode = false)
    {
    }

    public virtual void Init()
    {
    }

    public virtual void UpdateForward(Vector3 dir)
    {
    }

    public virtual Vector3 GetForward()
    {
        return Vector3.zero;
    }

    public virtual bool IsSetDir()
    {
        return false;
    }

    public virtual Vector3 CameraDirection(Vector3 point)
    {
        // Projects the point to the screen and casts a ray back through it, giving the unit
        // direction from the camera toward the point.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(point);
        return Camera.main.ScreenPointToRay(screenPoint).direction.normalized;
    }

    public virtual Vector3 CameraDirection()
    {
        return cameraTransform.forward;
    }
}
