/*
 * Shows a single 3D mesh inside UI by wrapping it in a new container under this transform. The
 * container grows from zero to 200 scale over 0.15 seconds of unscaled time. Render replaces any
 * mesh already shown by shrinking the old one away, and End shrinks the current mesh and then
 * destroys its container. The ending flag and renderedMesh together tell EndedOrEnding whether a
 * mesh is still on show.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.TextCore;

public class RenderUIMesh : MonoBehaviour
{
    GameObject renderedMesh;
    public bool spin = true;


    public float sizeMultiplier;



    public SizeAdjusterMethod sizeAdjusterMethod;
    

    public void Render(Mesh m, Material mat = null, Texture2D texture = null)
    {
        if (renderedMesh != null)
        {
            End(renderedMesh, 0.2f);
        }
        // Passing null clears the view: the old mesh still shrinks away, but nothing new is made.
        if(m == null)
        {
            return;
        }
        renderedMesh = (mat != null) ? HelperMonkey.MakeMesh_CustomMaterial(m, mat) : HelperMonkey.MakeMesh(m, texture);
        // Layer 5 is Unity's built-in UI layer.
        renderedMesh.layer = 5;
        Transform meshTransform = renderedMesh.transform;
        GraphicsLibrary.ResizeMesh(meshTransform, renderedMesh.GetComponent<MeshRenderer>(), sizeAdjusterMethod, sizeMultiplier);

        // The container takes the pop-in scale and FaceForward's rotation. The mesh keeps its size
        // from ResizeMesh, a 180-degree turn on Y and, if spin is set, a SpinAThing at speed -90.
        Transform newContainer = new GameObject().transform;
        meshTransform.parent = newContainer;
        meshTransform.localEulerAngles = new Vector3(0f, 180f, 0f);

        newContainer.parent = transform;
        newContainer.localPosition = Vector3.zero;
        newContainer.localRotation = Quaternion.identity;

        if (spin)
        {
            SpinAThing x = renderedMesh.AddComponent<SpinAThing>();
            x.speed = -90f;
        }
        
        newContainer.localScale = Vector3.zero;
        
        newContainer.ZKlocalScaleTo(Vector3.one * 200f, 0.15f).setIsTimeScaleIndependent().start();
    }

    /// <summary>
    /// Rotates the container rather than the mesh, so a mesh must be shown; with renderedMesh null
    /// this throws.
    /// </summary>
    public void FaceForward()
    {
        renderedMesh.transform.parent.localRotation = Quaternion.Euler(new Vector3(-90f, 0f, 0f));
    }

    public GameObject GetRendereredMesh()
    {
        return renderedMesh;
    }

    public void End(float time = 0.2f)
    {
        End(renderedMesh, time);
    }

    bool ending = false;

    public bool EndedOrEnding()
    {
        if (ending)
        {
            return true;
        }

        if(renderedMesh == null)
        {
            return true;
        }

        return false;
    }

    public void End(GameObject r, float time = 0.2f)
    {
        if (r == null)
        {
            return;
        }
        // Unity's overloaded equality makes this true once the component has been destroyed.
        // Coroutines cannot start on an inactive object, so both of these cases return without
        // ending the mesh.
        if (this == null)
        {
            return;
        }
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(End_Routine(r, time));
    }

    IEnumerator End_Routine(GameObject r, float time)
    {
        ending = true;

        // Only the mesh scales down to zero; afterwards its parent container is destroyed, taking
        // the mesh with it. The null check covers the mesh being destroyed during the tween.
        var t = r.transform.ZKlocalScaleTo(Vector3.zero, time).setIsTimeScaleIndependent();
        t.start();
        while (t.isRunning())
        {
            yield return null;
        }

        if(r != null)
        {
            if(r.transform.parent != null)
            {
                Destroy(r.transform.parent.gameObject);
            }
            
        }

        ending = false;


    }




    public enum SizeAdjusterMethod
    {
        magnitude,
        height,
        width,
        none,
        heightAndWidth
    }

    
}
