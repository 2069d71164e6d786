/*
 * Holds the order in which a broken heart's child pieces are released, built by sorting them along
 * an axis.
 */
using UnityEngine;

public class HeartBreakupOrder : MonoBehaviour
{
    public Transform[] Order;

    /// <summary>
    /// Sorts children ascending by the projection of localPosition on sortAxis, so (0,-1,0) puts
    /// the highest piece first; with no children Order becomes null.
    /// </summary>
    public void CalculateOrder(Vector3 sortAxis)
    {
        Transform parent = this.transform;
        if (parent.childCount == 0)
        {
            Order = null;
            return;
        }

        Order = new Transform[parent.childCount];
        int index = 0;
        foreach (Transform child in parent) Order[index++] = child;
        System.Array.Sort(Order, (x, y) =>
            {
                float a = Vector3.Dot(x.localPosition, sortAxis);
                float b = Vector3.Dot(y.localPosition, sortAxis);
                return a.CompareTo(b);
            });
    }
}
