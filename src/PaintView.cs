/*
 * Shows a paint swatch that follows the cursor over the floor and copies a chosen texture onto
 * surfaces it overlaps. OnSelect stores the texture and library item, picks a surface tag from the
 * item's category and paints the swatch's own mesh. Update then moves the swatch each frame while
 * a texture is held. The trigger callbacks track one overlapping collider with that tag, and
 * TryPaintIntersectionTexure paints it along with a twin renderer found by path, recording each
 * painted surface once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PaintView : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer mesh;
    [SerializeField]
    private WorldView world;

    [SerializeField]
    private OnTriggerEnterListener collisionListener;

    private string tag;
    /// <summary>
    /// Holds the latest overlapping collider with the chosen tag. An exit clears it only when the
    /// leaving collider is this same one, so leaving an older collider does not drop a newer one.
    /// </summary>
    private Collider intersection;

    private Texture texture;

    private Vector3 goalPosition;

    private List<MeshRenderer> paintedList = new List<MeshRenderer>();

    private DecorLibItem libItem;

    public bool IsSelected { get { return texture != null; } }

    private void Awake()
    {
        collisionListener.onTriggerEnter += (Collider other) =>
        {
            if (other.tag == tag)
            {
                intersection = other;
            }
        };

        collisionListener.onTriggerExit += (Collider other) =>
        {
            if (other.tag == tag)
            {
                if (intersection == other)
                {
                    intersection = null;
                }
            }
        };
    }

    /// <summary>
    /// Returns without showing anything when the player can't afford the soft price. Category ids
    /// other than 7, 8 and 9 keep the tag from the previous selection.
    /// </summary>
    public void OnSelect(Texture texture, DecorLibItem libItem)
    {
        //check has enought softs
        if (!Main.Instance.player.HasSoft(libItem.GetSoftPrice()))
            return;

        gameObject.SetActive(true);

        var cameraEuler = world.RenderManager.SimpleCamera.transform.rotation.eulerAngles;
        // Copies the camera's yaw and roll and tilts its pitch by 90 degrees.
        mesh.transform.rotation = Quaternion.Euler(cameraEuler.x - 90, cameraEuler.y, cameraEuler.z);

        switch (libItem.GetCategory().id)
        {
            case 7:
                tag = "wall";
                break;
            case 8:
                tag = "floor";
                break;
            case 9:
                tag = "curtain";
                break;
        }

        this.texture = texture;
        this.libItem = libItem;

        PaintMesh(mesh, texture);
    }

    public void OnDeselect()
    {
    }

    private void TryPaintIntersectionTexure()
    {
        if (intersection == null) return;
        if (texture == null) return;

        var surfaceRenderer = intersection.GetComponent<MeshRenderer>() ?? intersection.GetComponentInParent<MeshRenderer>();

        // The twin under the pbr hierarchy is painted, and the surface recorded, only when the
        // surface itself changed.
        if (PaintMesh(surfaceRenderer, texture))
        {
            PaintMesh(GameObject.Find(GetPbrObjecthPath(intersection.gameObject)).GetComponent<MeshRenderer>(),texture);
        }
        else
        {
            return;
        }

        if (!paintedList.Contains(surfaceRenderer))
        {
            paintedList.Add(surfaceRenderer);
        }

    }

    private void Update()
    {
        if (texture == null) return;

        var ray = world.RenderManager.SimpleCamera.ScreenPointToRay(Input.mousePosition);
        // Uses the first floor or ground hit within 100 units, in the order RaycastAll returns.
        // The swatch keeps its height, and it stays put when there is no such hit.
        var hits = Physics.RaycastAll(ray, 100);
        for (var i = 0; i < hits.Length; i++)
        {
            var hit = hits[i];

            if (hit.collider.gameObject.tag == "floor" ||
                hit.collider.gameObject.tag == "ground")
            {
                transform.position = new Vector3(hit.point.x, transform.localPosition.y, hit.point.z);
                break;
            }
        }
    }

    /// <summary>
    /// Builds the absolute scene path, swapping each ancestor named unlit for pbr while keeping the
    /// object's own name. For wall under unlit under House, the result is /House/pbr/wall.
    /// </summary>
    private string GetPbrObjecthPath(GameObject unlitObj)
    {
        GameObject current = unlitObj;
        string path = '/' + current.name;
        while (current.transform.parent != null)
        {
            current = current.transform.parent.gameObject;
            path = '/' + (current.name == "unlit" ? "pbr" : current.name) + path;
        }
        return path;
    }

    /// <summary>
    /// Returns false, leaving the material untouched, when _MainTex already holds this texture, so
    /// callers know whether anything changed.
    /// </summary>
    private bool PaintMesh(MeshRenderer mesh, Texture texture)
    {
        if(mesh.material.GetTexture("_MainTex") == texture)
        {
            return false;
        }

        mesh.material.SetTexture("_MainTex", texture);

        return true;
    }
}
