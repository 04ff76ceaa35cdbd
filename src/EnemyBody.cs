/*
 * Adds a lockstep trail to an enemy's body. Whenever joints finish initializing or their count
 * changes, it creates or removes a LockstepTrail component, depending on whether the enemy is
 * lockstep and has a tail on a street. It also forwards bounce, street-switch, tail, teleport and
 * light events to that trail. Lockstep enemies additionally have their head and tail lines
 * recoloured every frame.
 */
using UnityEngine;

public class EnemyBody : CartBody
{
    private Enemy enemyRef;
    private LockstepTrail lockstepTrail;


    public override void Initialize(Cart _myCart, Transform _bodyLineParentTF)
    {
        base.Initialize(_myCart, _bodyLineParentTF);
        enemyRef = cartRef as Enemy;    //just an optimization so it just does a cast once instead of each time LockstepTrail.Initialize is called.(which is a lot in quick succession)
    }

    public override void UpdateComponentColors()
    {
        base.UpdateComponentColors();

        if(lockstepTrail != null)
        {
            lockstepTrail.UpdateAndApplyLineColor();
        }
    }


    private void UpdateLockstepTrailExistence ()
    {
        // All of these must hold: the enemy is lockstep, it has at least one joint, and its tail
        // sits on a street. If any fails, an existing trail is removed.
        bool shouldHaveLockstepTrail = enemyRef.IsLockstep && enemyRef.joints != null && enemyRef.joints.Count > 0 && enemyRef.Tail != null && enemyRef.Tail.Street != null;

        if(shouldHaveLockstepTrail)
        {
            if(lockstepTrail == null)
            {
                MakeLockstepTrail();
            }
            // Called on every check, not only on creation, so the trail length follows the current
            // base speed.
            lockstepTrail.SetLengthFromLockstepSpeed(enemyRef.BaseSpeed);
        }
        else
        {
            if(!shouldHaveLockstepTrail && lockstepTrail != null)
            {
                RemoveLockstepTrail();
            }
        }
    }

    private void MakeLockstepTrail ()
    {
        // Clears any previous trail first so the body never holds two LockstepTrail components.
        RemoveLockstepTrail();

        lockstepTrail = gameObject.AddComponent<LockstepTrail>();
        lockstepTrail.Initialize(enemyRef, bodyLineParentTF);
    }

    private void RemoveLockstepTrail ()
    {
        if(lockstepTrail != null)
        {
            Destroy(lockstepTrail);
            lockstepTrail = null;
        }
    }

    public override void OnFinishedInitializingJoints ()
    {
        base.OnFinishedInitializingJoints();
        UpdateLockstepTrailExistence();
        if(lockstepTrail != null)
        {
            // Vertex positions are prewarmed once the joints are final; a teleport to a street
            // prewarms them again.
            lockstepTrail.PrewarmVertexPoses();
        }
    }

    public override void OnNumJointsChanged ()
    {
        base.OnNumJointsChanged();
        UpdateLockstepTrailExistence();
    }


    public override void OnHeadBounceOffLoc (float loc)
    {
        base.OnHeadBounceOffLoc(loc);
        if(lockstepTrail != null) { lockstepTrail.OnHeadBounceOffLoc(loc); }
    }
    public override void OnTailBounceOffLoc (float loc)
    {
        base.OnTailBounceOffLoc(loc);
        if(lockstepTrail != null) { lockstepTrail.OnTailBounceOffLoc(loc); }
    }
    public override void OnFinishHeadSwitchStreet ()
    {
        base.OnFinishHeadSwitchStreet();
        if(lockstepTrail != null) { lockstepTrail.OnFinishHeadSwitchStreet(); }
    }
    public override void OnFinishAddingTail ()
    {
        base.OnFinishAddingTail();
        if(lockstepTrail != null) { lockstepTrail.OnFinishAddingTail(); }
    }
    public override void OnFinishRemovingTail ()
    {
        base.OnFinishRemovingTail();
        if(lockstepTrail != null) { lockstepTrail.OnFinishRemovingTail(); }
    }
    public override void OnTeleportedToStreet ()
    {
        base.OnTeleportedToStreet();
        if(lockstepTrail != null) { lockstepTrail.PrewarmVertexPoses(); }
    }

    public override void LightOff ()
    {
        base.LightOff();
        if(lockstepTrail != null) { lockstepTrail.LightOff(); }
    }
    protected override void LightUp ()
    {
        base.LightUp();
        if(lockstepTrail != null) { lockstepTrail.LightUp(); }
    }

    protected override void Update ()
    {
        base.Update();

        if(enemyRef.IsLockstep)
        {
            // Runs after base.Update, so each frame the lockstep head and tail lines end up with
            // appliedEndColor whatever the base update set.
            if(cartBodyHead != null) { cartBodyHead.SetLineColor(appliedEndColor);  }
            if(cartBodyTail != null) { cartBodyTail.SetLineColor(appliedEndColor); }
        }
    }

    protected override void UpdateHeadAuraSpriteAlphaValues ()
    {
        // Alpha grows linearly with absolute speed. At speed 10 the small aura gets 0.38 and the
        // large one 0.16; a finale friend raises these to 0.582 and 0.404.
        auraAlphaSmall = 0.08f + 0.03f * Mathf.Abs(MyCart.Speed);
        auraAlphaLarge = 0.08f + 0.008f * Mathf.Abs(MyCart.Speed);

        if(cartRef.IsFinaleFriend)
        {
            auraAlphaSmall = auraAlphaSmall * 1.4f + 0.05f;
            auraAlphaLarge = auraAlphaLarge * 1.4f + 0.18f;
        }
    }
}
