/*
 * A modal that shows a discovered object: its mesh drawn in the UI, horizontal or vertical, with
 * its texts either placed on the mesh view or typed out beneath it. Init resolves the display mesh
 * from the renderer, picks the orientation and renders it, then RenderText picks the text layout
 * from renderTextMode. Update closes on cancel once the panel has settled and any typed text is
 * done. OnPanelIsClosing ends both mesh renderers.
 */
using UnityEngine;
using TMPro;

public class UI_LoreItem : UI_Panel, IRecordInstance
{
    public static UI_LoreItem instance;

    public RenderUIMesh renderUIMesh_horiz;
    public RenderUIMesh renderUIMesh_vert;
    public Transform[] textBoxes;
    public NewScrollingText belowText;
    bool textWriting = false;


    public void RecordInstance()
    {
        UI_LoreItem.instance = this;
    }

    public void Init(RegionData.DiscoveryObject discoveryObject, MeshRenderer mr)
    {
        var meshFilter = mr.GetComponent<MeshFilter>();
        // A missing MeshFilter or mesh skips the library lookup, so grabbedMesh is null going into
        // GetCentered.
        var owner = meshFilter == null ? null : meshFilter.sharedMesh;
        var grabbedMesh = owner == null ? null : DiscoveryLibrary.Get().GetSub(owner);
        grabbedMesh = GraphicsLibrary.GetCentered(grabbedMesh);

        
        renderUIMesh_horiz.gameObject.SetActive(!discoveryObject.mesh_vertical);
        renderUIMesh_vert.gameObject.SetActive(discoveryObject.mesh_vertical);

        var renderUIMesh = discoveryObject.mesh_vertical ? renderUIMesh_vert : renderUIMesh_horiz;
        // Sizes of .1 or less count as unset and fall back to 4.
        renderUIMesh.sizeMultiplier = discoveryObject.meshSize > .1f ? discoveryObject.meshSize : 4f;
        renderUIMesh.Render(grabbedMesh, GraphicsLibrary.Get().biggerSwatch);
        
        
        RenderText(discoveryObject, renderUIMesh);        
    }

    private void RenderText(RegionData.DiscoveryObject discoveryObject, RenderUIMesh renderUIMesh)
    {
        // renderTextMode picks one text box by index and hides all the others; a mode of -1
        // matches none, so every box is hidden.
        for (int i = 0; i < textBoxes.Length; i++)
        {
            if (i == discoveryObject.renderTextMode)
            {
                SpecialRender(textBoxes[i].transform, discoveryObject);
                // worldPositionStays false keeps the box's local layout when it moves under the
                // mesh view's first grandchild.
                textBoxes[i].transform.SetParent(renderUIMesh.transform.GetChild(0).GetChild(0), false);
            }
            else
            {
                textBoxes[i].gameObject.SetActive(false);
            }
        }

        // Mode -1 types the first text below the mesh in quotes; a text of Hi shows as "Hi".
        if (discoveryObject.renderTextMode == -1)
        {
            textWriting = true;
            belowText.BeginWrite("\"" + discoveryObject.texts[0] + "\"");
        }
        else
        {
            belowText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Text i goes to the child named i.ToString(). A NewRainbowText there takes precedence over a
    /// plain TMP_Text and renders with the object's id.
    /// </summary>
    private void SpecialRender(Transform textHolder, RegionData.DiscoveryObject discoveryObject)
    {

        for (int i = 0; i < discoveryObject.texts.Length; i++)
        {
            var specialTextComponent = textHolder.transform.Find(i.ToString()).GetComponent<NewRainbowText>();
            var regularTextComponent = textHolder.transform.Find(i.ToString()).GetComponent<TMP_Text>();
            if (specialTextComponent == null)
            {
                regularTextComponent.text = discoveryObject.texts[i];
            }
            else
            {
                specialTextComponent.Render(discoveryObject.texts[i], discoveryObject.id);
            }
        }
    }

    public void Update()
    {
        if (closing || opening) { return; }

        // Cancel is ignored until the typed text below has finished.
        if (textWriting && !belowText.IsComplete()) { return; }
 

        if (InputController.I().CancelBtn())
        {
            BeginClose();

        }
    }

    public override void OnPanelIsClosing()
    {
        renderUIMesh_horiz.End(.2f);
        renderUIMesh_vert.End(.2f);
    }
}
