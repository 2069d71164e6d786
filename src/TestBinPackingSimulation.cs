using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The simulation half of TestBinPacking: drops up to nTestPoints rectangles of random size onto the
/// board, each into the first free space that holds it (splitting what is left of that space in
/// two), and stops once a rectangle no longer fits anywhere.
/// </summary>
public partial class TestBinPacking
{
    void RunTestSimulation()
    {
        Vector3 boardSize = Board.localScale;
        Vector3 corner = Board.position - new Vector3(boardSize.x, 0f, boardSize.z) * 0.5f;
        List<Rect> free = new List<Rect>();
        free.Add(new Rect(0f, 0f, boardSize.x, boardSize.z));

        for (int i = 0; i < nTestPoints; i++)
        {
            float w = Random.Range(minX, maxX) * initialScaleCoeff;
            float h = Random.Range(minY, maxY) * initialScaleCoeff;
            int spot = free.FindIndex(r => r.width >= w && r.height >= h);
            if (spot < 0)
            {
                Debug.Log("TestBinPacking: space gone after " + i + " rectangles");
                return;
            }

            Rect space = free[spot];
            free.RemoveAt(spot);
            free.Add(new Rect(space.x + w, space.y, space.width - w, h));
            free.Add(new Rect(space.x, space.y + h, space.width, space.height - h));

            GameObject tile = GameObject.CreatePrimitive(PrimitiveType.Cube);
            tile.transform.position = corner + new Vector3(space.x + w * 0.5f, 0f, space.y + h * 0.5f);
            tile.transform.localScale = new Vector3(w, 0.1f, h);
            tile.renderer.material = mat;
        }
    }
}
