/*
 * Shows one store inventory slot, either as an empty texture or as the texture for an equipment
 * type, placed at a slot position supplied by an inventory background. CreateInstances builds
 * icons from a prefab, parents them under the inventory and routes the magnet child's gestures to
 * the icon. SetupIcon then gives an icon its slot index, positions it, sets its contents and sizes
 * its collider. Update plays an optional toss animation that lifts and rocks the icon and returns
 * it to its stored rest position. Tapping a filled slot asks the owning container to select that
 * equipment type for purchase.
 */
using UnityEngine;

public class EquipmentIcon : StoreIcon
{
    public StoreInventoryBackground Inventory;
    
    public int EquipmentIndex = -1;

    protected bool mEmpty = true;
    
    public bool Empty {
        get { return mEmpty; }
        set {
            // Only the empty-to-filled change acts, leaving a filled slot with a null type;
            // setting true logs an error and changes nothing, and setting false on a filled slot
            // does nothing.
            if( mEmpty && !value ) {
                // Change state to show a magnet in this slot
                mEmpty = value;
                EquipType = null;
                UpdateIconTexture();
            } else if( value ) {
                // Can't go back to empty.
                Debug.LogError( "Cannot set to non-empty using this Setter.  Call SetEquipment to specifically set the equipment." );
            }
        }
    }
    
    public EquipmentCollider EquipCollider;
    
    public void SetEquipment( EquipmentType et ) {
        // Skips the texture refresh when the type is unchanged, whereas ForceEquipment always
        // refreshes.
        if( EquipType != et ) {
            ForceEquipment( et );
        }
    }
    
    protected void ForceEquipment( EquipmentType et ) {
        EquipType = et;
        // Emptiness follows the type, so passing null empties the slot.
        mEmpty = (EquipType == null);
        UpdateIconTexture();
    }
    
    private void UpdateIconTexture() {
        if( mEmpty ) {
            mContents.SetImage( StoreManager.Prefabs.EmptyTexture );
            Tex = StoreManager.Prefabs.EmptyTexture;
        } else {
            Texture2D t = MagnetMaker.AssociatedTexture( EquipType );
            mContents.SetImage( t );
            Tex = t;
        }
    }
    
    public bool isSetup {
        // An index of -1 means no slot is assigned, which is also the value DeactivateIcon
        // restores.
        get { return (EquipmentIndex >= 0); }
    }
       
    public void SetupIcon( int iconIndex, EquipmentType equip = null, StoreInventoryBackground inv = null ) {
        // When inv is null the previously assigned Inventory is reused, so it must already be set,
        // as CreateInstances does.
        if( inv != null ) {
            Inventory = inv;
        }
        
        // Do the setting code
        EquipmentIndex = iconIndex;
        
        // The world position drives the interface position and zoom, and the local position below
        // becomes the rest position.
        Vector3 tgtPos = Inventory.InventoryPos( iconIndex, Space.World );
        
        Tx.position = tgtPos;
        SetInterfacePos( tgtPos );
        SetupZoom();        
        ForceEquipment( equip );

        tgtPos = Inventory.InventoryPos( iconIndex, Space.Self );
        Tx.localPosition = tgtPos;
        // StopToss and Update snap the icon back to this local position.
        mRestorePos = tgtPos;

        // We want to overlap several icons in the z (if objects were the size of the magnet width)
        // Use the max of that + the actual width
        if( inv != null ) {
            // Collider depth is halfway between the inventory height and the magnet height,
            // centred at half the slot's local z.
            float h = Mathf.Lerp( inv.Height, magnetHeight, .5f );
            float z = tgtPos.z * .5f;

            // We've got them tightly packed, so there's only a little overlap required
            float w = magnetWidth * 2.25f;
             
            float sp = inv.IconSpacing; 

            // Caps the width by the spacing, e.g. magnetWidth 1 and IconSpacing 0.4 give min(2.25,
            // 1.2) = 1.2.
            w = Mathf.Min( w, ( magnetWidth + ( sp * .5f )) );

            EquipCollider.Setup( new Vector3( 0, 0, z ), new Vector3( w, magnetHeight, h ), this );
        } else {
            EquipCollider.Setup( magnetSize, this );
        }
        
        // Any running toss is ended so the icon starts still at its new rest position.
        StopToss();
        GameObjectUtils.SetActiveRecursively( gameObject, true );
    }
    
    private void DeactivateIcon() {
        EquipmentIndex = -1;
        gameObject.SetActive( false );
    }


    public void Toss( float delay = 0 ) {
        if( isTossing )
            return;

        mTossing = true;

        // A negative start gives the delay, because Update clamps interp to 0 and holds the icon
        // at rest until elapsed passes zero.
        mTossElapsed = -delay;
        TossAngle = Random.onUnitSphere;
        // Zeroing y keeps the random vector in the x-z plane, so the rocking uses only the x and z
        // Euler angles.
        TossAngle.y = 0;
    }

    public void StopToss() {
        if( mTossing ) {
            mTossing = false;
            mTossElapsed = 0;

            Tx.localPosition = mRestorePos;
            Tx.localRotation = Quaternion.identity;
        }
    }
    
    protected bool mTossing = false;
    protected Vector3 mRestorePos;
    
    public float TossTime;
    protected float mTossElapsed = 0;
    protected Vector3 TossAngle = Vector3.zero;
    public float TossMaxRotation;
    public float TossHeight;
    
    public bool isTossing { get { return mTossing; } }
    
    public override bool Tap( FingerHoldNotifier notifier ) {
        if( Empty ) {
            OwnerContainer.ClearTaps();
            return true;
        }
        
        if( OwnerContainer != null ) {
            OwnerContainer.SelectPurchaseIcon( EquipType );
        }
        return true;        
    }
    
    public override StoreIconType IconType
    {
        get { return StoreIconType.EQUIPMENT_ICON; }    
    }
    
    protected override void Awake()
    {
        base.Awake();        

    }    
       
    // Update is called once per frame
    public override void Update () {
        base.Update();
        if( mTossing ) {
            mTossElapsed += Time.deltaTime;
            float interp = Mathf.Clamp01( mTossElapsed / TossTime );
            if( interp == 0 ) {
                Tx.localPosition = mRestorePos;
                Tx.localRotation = Quaternion.identity;
            } else{
                // scale from 0 to 1, back to 0 over the course of TossTime
                float scale = (interp - .5f) * 2;
                scale = 1 - (scale*scale);
                
                float twoPi = Mathf.PI * 2;
                Vector3 angleVec; 
                
                float angle = interp * twoPi;
                // This equals (1 - interp) * sin(2π·interp), a damped single swing, e.g. interp
                // 0.25 gives 0.75, then 0.5625 after scaling.
                angle = (twoPi - angle) * Mathf.Sin( angle ) / twoPi;
                angle *= scale;
                float up = TossHeight * scale;
                              
                Vector3 pos = mRestorePos;
                pos.y += up;
                Tx.localPosition = pos; 
                // Vector3.Lerp clamps t to 0..1, so a negative angle is handled by flipping the
                // target and using -angle.
                if (angle >= 0)
                    angleVec = Vector3.Lerp(Vector3.zero, TossAngle * TossMaxRotation, angle);
                else
                    angleVec = Vector3.Lerp(Vector3.zero, TossAngle * -TossMaxRotation, -angle);
                Tx.localEulerAngles = angleVec;
                // Once TossTime has passed the icon is snapped back and the toss ends.
                if( mTossElapsed >= TossTime ) {
                    StopToss();
                }
            }
        }
    }
    
    public static EquipmentIcon CreateInstance( StorePresentation parent) 
    {
        return (CreateInstances( 1, parent ))[0];
    }
    
    public static EquipmentIcon[] CreateInstances( int nMagnets, StorePresentation parent )
    {
        EquipmentIcon[] icons = new EquipmentIcon[nMagnets];
        
        for( int i = 0; i < nMagnets; i++ ) {
            // Each copy comes from the shared prefab and starts empty with no slot index until
            // SetupIcon runs.
            EquipmentIcon equip = Instantiate( StoreManager.Prefabs.EquipIcon ) as EquipmentIcon;

            icons[i] = equip;
            equip.OwnerContainer = parent;
            equip.Front = parent.Front;            
            equip.Inventory = parent.Inventory.Background;
            equip.Tx.parent = equip.Inventory.transform;
            
            equip.EquipType = null;
            // mEmpty is written directly because the Empty setter refuses to set true.
            equip.mEmpty = true;
            
            equip.mSetupComplete = true;
            
            // Gestures on the magnet child are forwarded to this icon for both taps and holds.
            RedirectGestureReceiver rig = equip.Magnet.
                GetComponent< RedirectGestureReceiver >();
            
            rig.RedirectTarget = equip;
            rig.Holdable = equip;

            FridgeFreezerInput.MakeInteractive( rig, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE );
        }
                
        return icons;
    }
}
