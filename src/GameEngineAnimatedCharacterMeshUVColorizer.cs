/*
 * Recolours a skinned character by shifting UVs on a texture grid where columns pick a part and
 * rows pick a colour. On Start, if colorize is set, entry i of colorizeParts is the colour row for
 * part i. The first Colorize clones the shared mesh and keeps the original, and each shift starts
 * from the original UVs, so repeated calls don't add up.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEngineAnimatedCharacterMeshUVColorizer : MonoBehaviour
{
    [Header("Texture Configuration")]
    public SkinnedMeshRenderer meshRenderer;
    public int colorizableParts = 4;
    public float columnSizeNormalized = 0.2f;

    public int rowColors = 4;
    public float rowSizeNormalized = 0.2f;

    [Header("Character Configuration")]
    public bool colorize;
    public int[] colorizeParts;

    private Mesh newMesh;
    private Mesh originalMesh;

    private void Start()
    {
        if (colorize)
        {
            if (colorizeParts.Length > 0)
            {
                for (int i = 0; i < colorizeParts.Length; i++)
                {
                    Colorize(i, colorizeParts[i]);
                }
            }
        }
    }

    public void CreateResetMesh()
    {
        if (originalMesh == null)
        {
            originalMesh = meshRenderer.sharedMesh;
        }

        newMesh = Instantiate(originalMesh);
        meshRenderer.sharedMesh = newMesh;
    }

    public void Colorize(int part, int colorIndex)
    {
        if (originalMesh == null)
        {
            CreateResetMesh();
        }

        // Part 2 with both sizes 0.2 selects UVs with u from 0.4 to 0.6 and v from 0.8 to 1.0, and
        // colorIndex 1 adds 0.8 to v.
        Rect partRect = new Rect(columnSizeNormalized * part, 1.0f - rowSizeNormalized, columnSizeNormalized, rowSizeNormalized);
        Vector2 colorOffset = new Vector2(0.0f, 1.0f - (colorIndex * rowSizeNormalized));

        List<Vector2> uvs = new List<Vector2>();
        newMesh.GetUVs(0, uvs);

        for (int i = 0; i < uvs.Count; i++)
        {
            if (partRect.Contains(originalMesh.uv[i]))
            {
                uvs[i] = originalMesh.uv[i] + colorOffset;
            }
        }

        newMesh.SetUVs(0, uvs);
    }
}
