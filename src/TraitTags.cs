/// <summary>
/// Turns a trait tag into display text. GetTextForTraitTag chooses a branch by the tag's enum type
/// and then compares its value. Legs text names front or back legs according to isFrontLegs, and
/// any unmatched type or value gives an empty string.
/// </summary>
public class TraitTags
{
  public TraitTags() {}

  /// <summary>
  /// Matching uses the compile-time T, so a tag held in a variable typed object reaches no branch
  /// and gets an empty string.
  /// </summary>
  static public string GetTextForTraitTag<T>(T tag, bool isFrontLegs = false)
  {
    if (typeof(T) == typeof(BodyTraitTags)) {
      if (tag.Equals(BodyTraitTags.Shell)) {
        return "Shelled Body";
      } else if (tag.Equals(BodyTraitTags.Spiky)) {
        return "Spiky Body";
      }
    } else if (typeof(T) == typeof(LegsTraitTags)) {
      if (tag.Equals(LegsTraitTags.NoFeet)) {
        // isFrontLegs matters only for legs tags; for example, LegsTraitTags.Paws gives Front Leg
        // Paws with true and Back Leg Paws with the default false.
        return isFrontLegs ? "No Front Legs" : "No Back Legs";
      } else if (tag.Equals(LegsTraitTags.Paws)) {
        return isFrontLegs ? "Front Leg Paws" : "Back Leg Paws";
      } else if (tag.Equals(LegsTraitTags.Claws)) {
        return isFrontLegs ? "Front Leg Claws" : "Back Leg Claws";
      }
    } else if (typeof(T) == typeof(ArmsTraitTags)) {
      if (tag.Equals(ArmsTraitTags.NoArms)) {
        return "No Arms";
      } else if (tag.Equals(ArmsTraitTags.Pincers)) {
        return "Pincers";
      } else if (tag.Equals(ArmsTraitTags.Wings)) {
        return "Wings";
      }
    } else if (typeof(T) == typeof(EyesTraitTags)) {
      if (tag.Equals(EyesTraitTags.Stalks)) {
        return "Eyestalks";
      }
    } else if (typeof(T) == typeof(EarsTraitTags)) {
      if (tag.Equals(EarsTraitTags.NoEars)) {
        return "No Ears";
      } else if (tag.Equals(EarsTraitTags.Large)) {
        return "Large Ears";
      } else if (tag.Equals(EarsTraitTags.Small)) {
        return "Small Ears";
      } else if (tag.Equals(EarsTraitTags.Pointy)) {
        return "Pointed Ears";
      } else if (tag.Equals(EarsTraitTags.Round)) {
        return "Round Ears";
      }
    } else if (typeof(T) == typeof(TailTraitTags)) {
      if (tag.Equals(TailTraitTags.NoTail)) {
        return "No Tail";
      } else if (tag.Equals(TailTraitTags.Long)) {
        return "Long Tail";
      } else if (tag.Equals(TailTraitTags.Short)) {
        return "Short Tail";
      }
    } else if (typeof(T) == typeof(ForeheadTraitTags)) {
      if (tag.Equals(ForeheadTraitTags.Horns)) {
        return "Horns";
      }
    } else if (typeof(T) == typeof(MouthTraitTags)) {
      if (tag.Equals(MouthTraitTags.LowerTeeth)) {
        return "Lower Teeth";
      }
    } else if (typeof(T) == typeof(NoseTraitTags)) {
      // UpperTeeth is a nose tag while LowerTeeth is a mouth tag, so the teeth text depends on
      // which enum carries it.
      if (tag.Equals(NoseTraitTags.UpperTeeth)) {
        return "Upper Teeth";
      } else if (tag.Equals(NoseTraitTags.Long)) {
        return "Long Nose";
      } else if (tag.Equals(NoseTraitTags.Short)) {
        return "Short Nose";
      } else if (tag.Equals(NoseTraitTags.Trunk)) {
        return "Trunk Nose";
      }
    }
    // Reached by values with no text in their branch and by any type not listed above.
    return string.Empty;
  }
}
