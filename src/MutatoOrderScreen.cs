/*
 * Fills an order panel from a MissionData. Setup writes the requirement list and the reward into
 * the two Text fields, and Cleanup blanks both. The requirement text comes from the static
 * GetRequirementsText, so it can be built without a screen instance; it only reads the mission's
 * fields and never changes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an order's requirements and its reward.
/// </summary>
public class MutatoOrderScreen : MonoBehaviour
{
    [SerializeField] Text _requirementsText;
    [SerializeField] Text _rewardText;

    /// <summary>
    /// Can be called again without Cleanup, because each call overwrites both texts.
    /// </summary>
    public void Setup( MissionData orderData )
    {
        _requirementsText.text = GetRequirementsText( orderData );
        // The reward is shown as the bare value, with no label or unit.
        _rewardText.text = orderData.GetCurrencyValue().ToString();
    }

    public void Cleanup()
    {
        _requirementsText.text = string.Empty;
        _rewardText.text = string.Empty;
    }

    /// <summary>
    /// One line per requirement: part tags, part species, then the environment tags. Shared with
    /// MissionCrateScreen.
    /// </summary>
    public static string GetRequirementsText( MissionData missionData )
    {
        // Lines are added in a fixed order, whatever order the requirements were made in. An order
        // with no requirements at all gives an empty string.
        var lines = new List<string>();

        // None means the order sets no rule for that part, so no line is added for it.
        if ( missionData.body != BodyTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.body ) );
        // Front legs are the only part that passes true as the extra argument to
        // GetTextForTraitTag. Back legs use the default, so the two leg tags can produce different
        // text.
        if ( missionData.frontLegs != LegsTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.frontLegs, true ) );
        if ( missionData.backLegs != LegsTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.backLegs ) );
        if ( missionData.arms != ArmsTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.arms ) );
        if ( missionData.eyes != EyesTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.eyes ) );
        if ( missionData.ears != EarsTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.ears ) );
        if ( missionData.tail != TailTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.tail ) );
        if ( missionData.forehead != ForeheadTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.forehead ) );
        if ( missionData.mouth != MouthTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.mouth ) );
        if ( missionData.nose != NoseTraitTags.None ) lines.Add( TraitTags.GetTextForTraitTag( missionData.nose ) );

        // Species lines read as type, then part; for example, a bodyType of Panda gives "Panda
        // Body". Eyelids get no line of their own.
        AddTypeLine( lines, missionData.bodyType, "Body" );
        AddTypeLine( lines, missionData.frontLegsType, "Front Legs" );
        AddTypeLine( lines, missionData.backLegsType, "Back Legs" );
        AddTypeLine( lines, missionData.armsType, "Arms" );
        AddTypeLine( lines, missionData.eyesType, "Eyes" );
        AddTypeLine( lines, missionData.earsType, "Ears" );
        AddTypeLine( lines, missionData.tailType, "Tail" );
        AddTypeLine( lines, missionData.foreheadType, "Forehead" );
        AddTypeLine( lines, missionData.mouthType, "Mouth" );
        AddTypeLine( lines, missionData.noseType, "Nose" );

        // Each environment entry is a list, so every tag in it gets its own labelled line, and an
        // empty list adds nothing.
        foreach ( var terrain in missionData.terrain ) lines.Add( string.Format( "Terrain: {0}", terrain ) );
        foreach ( var food in missionData.food ) lines.Add( string.Format( "Food: {0}", food ) );
        foreach ( var temperature in missionData.temperature ) lines.Add( string.Format( "Temperature: {0}", temperature ) );

        // Lines are joined with no trailing newline: the lines "Panda Body" and "Food: Meat" give
        // "Panda Body\nFood: Meat".
        return string.Join( "\n", lines );
    }

    /// <summary>
    /// Skips None, so species requirements that were left unset produce no line.
    /// </summary>
    static void AddTypeLine( List<string> lines, MutatoData.Type type, string part )
    {
        if ( type != MutatoData.Type.None )
        {
            lines.Add( string.Format( "{0} {1}", type, part ) );
        }
    }
}
