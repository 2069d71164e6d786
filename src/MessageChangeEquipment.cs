/*
 * Carries the equipped and unequipped equipment types and is dispatched only after both fields are
 * set.
 */
using UnityEngine;

public class MessageChangeEquipment : Message
{
    public EquipmentType Equipped;
    public EquipmentType Unequipped;

    public MessageChangeEquipment(EquipmentType e, EquipmentType u) : base(false)
    {
        Equipped = e;
        Unequipped = u;
        Send();
    }
}
