/*
 * Lets a VR hand spawn a test mutato. Pressing the standard interaction button while hovering
 * calls GenerateMutato, which builds an all-crab and an all-elephant MutatoData and combines them
 * with MutatoData.CombineMutatos. It then instantiates GameController's mutato prefab at a random
 * position and rotation and generates it from the combined data.
 */
using UnityEngine;

[RequireComponent(typeof(VRInteractable))]
public class SpawnRandomMutato : MonoBehaviour
{
  public void HandHoverUpdate(VRHand hand)
  {
    if (hand.GetStandardInteractionButtonDown()) {
      GenerateMutato();
    }
  }

  public void GenerateMutato()
  {
    MutatoData crab = new MutatoData();
    crab.body = MutatoData.Type.Crab;
    crab.frontLegs = MutatoData.Type.Crab;
    crab.backLegs = MutatoData.Type.Crab;
    crab.arms = MutatoData.Type.Crab;
    crab.eyes = MutatoData.Type.Crab;
    crab.ears = MutatoData.Type.Crab;
    crab.tail = MutatoData.Type.Crab;
    crab.forehead = MutatoData.Type.Crab;
    crab.mouth = MutatoData.Type.Crab;
    crab.nose = MutatoData.Type.Crab;
    crab.primaryColor = new TraitType(MutatoData.Trait.PrimaryColor, MutatoData.Type.Crab);
    crab.secondaryColor = new TraitType(MutatoData.Trait.SecondaryColor, MutatoData.Type.Crab);
    crab.tertiaryColor = new TraitType(MutatoData.Trait.TertiaryColor, MutatoData.Type.Crab);

    MutatoData elephant = new MutatoData();
    elephant.body = MutatoData.Type.Elephant;
    elephant.frontLegs = MutatoData.Type.Elephant;
    elephant.backLegs = MutatoData.Type.Elephant;
    elephant.arms = MutatoData.Type.Elephant;
    elephant.eyes = MutatoData.Type.Elephant;
    elephant.ears = MutatoData.Type.Elephant;
    elephant.tail = MutatoData.Type.Elephant;
    elephant.forehead = MutatoData.Type.Elephant;
    elephant.mouth = MutatoData.Type.Elephant;
    elephant.nose = MutatoData.Type.Elephant;
    elephant.primaryColor = new TraitType(MutatoData.Trait.PrimaryColor, MutatoData.Type.Elephant);
    elephant.secondaryColor = new TraitType(MutatoData.Trait.SecondaryColor, MutatoData.Type.Elephant);
    elephant.tertiaryColor = new TraitType(MutatoData.Trait.TertiaryColor, MutatoData.Type.Elephant);

    MutatoData combined = MutatoData.CombineMutatos(crab, elephant);

    // x and z are world coordinates near the origin, not offsets from this object; only y follows
    // this object's height, plus up to 1.5.
    Vector3 position = new Vector3(
      Random.Range(-1.0f, 1.0f),
      this.transform.position.y + Random.Range(0.0f, 1.5f),
      Random.Range(0.5f, -1.0f)
    );

    // Each axis gets its own angle from 0 to 359 degrees.
    Vector3 eulers = new Vector3(
      Random.Range(0.0f, 359.0f),
      Random.Range(0.0f, 359.0f),
      Random.Range(0.0f, 359.0f)
    );

    GameObject mutato = Instantiate(GameController.Instance.mutatoPrefab, position, Quaternion.Euler(eulers));
    // Generate is a coroutine, so it is started here and not called directly.
    StartCoroutine(mutato.GetComponent<Mutato>().Generate(combined));
  }
}
