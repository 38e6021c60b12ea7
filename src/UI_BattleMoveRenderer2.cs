/*
 * Draws one battle move as a card, either as a 3D card built from mesh renderers or as a 2D card
 * built from UI images, depending on threeDee. Render is the entry point and picks the path. The
 * 3D path creates its own material copies the first time it runs and reuses them on every later
 * render, swapping shaders and textures in place. Cards whose template is shiny get a looping
 * shimmer coroutine that scrolls the fifth material's texture offset. Both paths fill the same
 * name, description and action point text fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_BattleMoveRenderer2 : MonoBehaviour
{
    /// <summary>
    /// Chooses the rendering path in Render: true runs Render3D, false runs Render2D.
    /// </summary>
    public bool threeDee;

    #region 3d stuff
    [Header("3D stuff")]
    public TMP_Text moveName;
    public TMP_Text moveDesc;
    public TMP_Text actionPoints;
    public TMP_Text turns;
    public MeshRenderer card;
    public MeshRenderer graphic;
    public MeshRenderer back;
    public MeshRenderer strip;
    public MeshRenderer cornerBit;
    public MeshRenderer shiny;
    public MeshRenderer turnsBit;
    public MeshRenderer otugBit;


    /// <summary>
    ///  Only for 3d cards
    /// 0 = Frame
    /// 1 = Graphic
    /// 2 = Colour Strip
    /// 3 = Back
    /// 4 = Shiny
    /// </summary>
    public Material materialToInstance;
    /// <summary>
    /// Lazily filled by CreateMaterials. Slots 0, 1 and 3 are copies of materialToInstance, slot 2
    /// is a copy of colorMaterial and slot 4 is a copy of shinyMaterial.
    /// </summary>
    Material[] materials;
    public Material colorMaterial;

    #endregion


    public Shader greyOutShader;


    #region 2d stuff
    [Header("2D stuff")]
    public Image twoDee_moveNameBG;
    public RawImage twoDee_moveGraphic;
    public Image twoDee_cardBG;
    #endregion

    public Material shinyMaterial;
    public TMP_Text otugText;

    /// <summary>
    /// Card template of the last move drawn by Render3D, looked up from BattleLibrary by the move's
    /// template index.
    /// </summary>
    BattleLibrary.CardTemplate template;
    public void Render(BattleMove_New move, bool greyOut = false, MoveInBattle moveID = null, int moveLevel = 0)
    {
        if(threeDee)
        {
            Render3D(move, greyOut, moveID, moveLevel);
        }
        else
        {
            Render2D(move, greyOut, moveID, moveLevel);
        }
    }

    public void Render3D(BattleMove_New move, bool greyOut, MoveInBattle moveID, int moveLevel)
    {
        bool otug = move.cardType == BattleMove_New.CardType.oneTimeUseGeneric;
        // Zero or less means the move takes no extra turns; in that case the turns text is cleared
        // and the turns badge is hidden.
        int turn = move.OccupiesOobletForTurns(moveID);
        template = BattleLibrary.Get().cardTemplates[move.template];

        moveName.text = move.visualName;

        moveDesc.text = move.GetDescription(moveID, moveLevel);
        moveDesc.color = template.textColor;

        // For a move that takes 3 turns this gives the rich text string with "3" in place of [x],
        // drawn larger and bold, followed by " turns".
        turns.text = (turn >= 1 ) ? "<voffset=-0.1em><size=130%><b>[x]</b><size=100%><voffset=0em> turns".Replace("[x]", turn.ToString()) : "";

        otugText.text = otug ? "one-time" : "";

        // Outside a battle (no MoveInBattle) the cost comes from the move's level data. In a
        // battle it comes from the move instance's current beats cost, which may differ from the
        // base value.
        int ap = (moveID == null) ? move.GetLvl(moveLevel).ap : moveID.GetBeatsCost();
        actionPoints.text = ap.ToString();

        // Materials are created once per renderer, so each card has its own copies and the
        // grey-out and texture changes below don't touch the shared assets.
        if (materials == null || materials.Length == 0)
        {
            materials = CreateMaterials();
        }

        shiny.gameObject.SetActive(template.shiny);

        materials[0].mainTexture = template.texture;
        // Greying out only swaps the shader on the copy. The texture stays, so undoing it just
        // means rendering again with greyOut false.
        materials[0].shader = greyOut ? greyOutShader : materialToInstance.shader;

        materials[1].mainTexture = move.graphic;
        materials[1].shader = greyOut ? greyOutShader : materialToInstance.shader;
        // Offset and scale are reset on every render, so a copy that was reused from an earlier
        // move always shows the whole graphic.
        materials[1].SetTextureOffset("_MainTex", new Vector2(0f, 0f));
        materials[1].SetTextureScale("_MainTex", new Vector2(1, 1));

        // The strip keeps its template colour when greyed out. Only its shader changes.
        materials[2].shader = greyOut ? greyOutShader : colorMaterial.shader;
        materials[2].color = template.stripColor;

        materials[3].shader = greyOut ? greyOutShader : materialToInstance.shader;
        materials[3].mainTexture = template.back;

        // sharedMaterial is given this card's own copies, so the renderers don't create further
        // per-renderer instances.
        card.sharedMaterial = materials[0];
        graphic.sharedMaterial = materials[1];
        strip.sharedMaterial = materials[2];
        back.sharedMaterial = materials[3];
        // The turns and one-time badges reuse the frame material, so they match the card's frame
        // texture.
        turnsBit.sharedMaterial = materials[0];
        turnsBit.gameObject.SetActive(turn >= 1);

        otugBit.sharedMaterial = materials[0];
        otugBit.gameObject.SetActive(otug);

        if (template.shiny)
        {
            shiny.sharedMaterial = materials[4];
            // The offset is reset to its resting 0.5 before the shimmer restarts.
            // StopAllCoroutines keeps repeated renders from stacking several shimmer loops.
            materials[4].mainTextureOffset = new Vector2(0.5f, 0f);
            StopAllCoroutines();
            StartCoroutine(ShinyRoutine());
        }
    }
    /// <summary>
    /// Loops for as long as the object's coroutines run: a random 2 to 6 second pause, then one
    /// full Shimmer pass, then another pause.
    /// </summary>
    IEnumerator ShinyRoutine()
    {
        yield return new WaitForSeconds(Random.Range(2f, 6f));

        while (true)
        {
            yield return StartCoroutine(Shimmer());

            yield return new WaitForSeconds(Random.Range(2f, 6f));
        }
    }
    /// <summary>
    /// x grows by a quarter per second, so one sweep takes about 4 seconds and moves the texture
    /// offset from 0.5 to about 1.5.
    /// </summary>
    IEnumerator Shimmer()
    {

        float x = 0f;
        while (x < 1f)
        {
            x += (Time.deltaTime * 0.25f);

            materials[4].mainTextureOffset = new Vector2(x + 0.5f, 0f);

            yield return null;
        }
    }

    public Material[] CreateMaterials()
    {
        return new Material[] {
            Instantiate(materialToInstance),
            Instantiate(materialToInstance),
            Instantiate(colorMaterial),
            Instantiate(materialToInstance),
            Instantiate(shinyMaterial)
        };
    }

    /// <summary>
    /// Reuses the text fields from the 3D section and ignores greyOut. Any nonzero level counts as
    /// upgraded and gets the foil background.
    /// </summary>
    public void Render2D(BattleMove_New move, bool greyOut, MoveInBattle moveID, int moveLevel)
    {
        bool upgraded = moveLevel != 0;

        moveName.text = move.visualName;

        moveDesc.text = move.GetDescription(moveID, moveLevel);

        int ap = (moveID == null) ? move.GetLvl(moveLevel).ap : moveID.GetBeatsCost();
        actionPoints.text = ap.ToString();

        twoDee_cardBG.sprite = upgraded ? BattleLibrary.Get().cardBg_twoDee_foil : BattleLibrary.Get().cardBg_twoDee;

        twoDee_moveNameBG.color = move.GetMoveColor();

        twoDee_moveGraphic.texture = move.graphic;
    }
}
