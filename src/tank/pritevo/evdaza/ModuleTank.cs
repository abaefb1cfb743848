/*
 * Fronts a tank made of a movement part and a swappable gun. It implements IModuleGun by
 * forwarding each gun property to the current gun's IModuleGun, and passes Move and Fire on to
 * those components. SetGun replaces the gun object and rebinds the forwarding target.
 */
using UnityEngine;

using tank.pritevo.evdaza;

namespace tank.pritevo.evdaza
{
public class ModuleTank : MonoBehaviour, IModuleGun {
    public float FireRate
    {
        get { return mIGun.FireRate; }
        set { mIGun.FireRate = value; }
    }

    public int AttackAddition
    {
        get { return mIGun.AttackAddition; }
        set { mIGun.AttackAddition = value; }
    }

    public GameObject Bullet
    {
        get { return mIGun.Bullet; }
        set { mIGun.Bullet = value; }
    }

    public GameObject mGun = null;
    IModuleBase mIBase = null;
    IModuleGun mIGun = null;
    void Start () {
        mIBase = GetComponent<IModuleBase>();
        mIGun = mGun.GetComponent<IModuleGun>();
    }

    public void SetGun(GameObject objGun)
    {
        // The new gun takes the old one's world rotation, so a swap keeps the aim.
        Quaternion rotation = mGun.transform.rotation;
        Destroy(mGun);
        mGun = objGun;
        objGun.transform.parent = transform;
        objGun.transform.localPosition = Vector3.zero;
        objGun.transform.rotation = rotation;
        mIGun = mGun.GetComponent<IModuleGun>();
    }

    public GameObject GetGun()
    {
        return mGun;
    }

    public void Move(Vector2 direction)
    {
        // mIBase and mIGun stay null until Start runs or when the components are missing, and
        // calls are dropped then.
        if(null != mIBase)
        {
            mIBase.Move(direction);
        }
    }

    public void Fire(Vector2 direction)
    {
        if(null != mIGun)
        {
            mIGun.Fire(direction);
        }
    }
}
}
