/*
 * On Start, builds a mutato from six parent types by pairwise combining: bat with lizard, crab
 * with hippo and panda with elephant, then the first two results together, then the panda-elephant
 * mix with that. The final data is generated on this object's Mutato component.
 */
using UnityEngine;

public class TEST : MonoBehaviour
{
  // Use this for initialization
  private void Start ()
  {
    MutatoData bat = MutatoData.GetParentMutatoData(MutatoData.Type.Bat);
    MutatoData lizard = MutatoData.GetParentMutatoData(MutatoData.Type.Lizard);

    MutatoData crab = MutatoData.GetParentMutatoData(MutatoData.Type.Crab);
    MutatoData hippo = MutatoData.GetParentMutatoData(MutatoData.Type.Hippo);

    MutatoData panda = MutatoData.GetParentMutatoData(MutatoData.Type.Panda);
    MutatoData elephant = MutatoData.GetParentMutatoData(MutatoData.Type.Elephant);

    MutatoData batAndLizard = MutatoData.CombineMutatos(bat, lizard);
    MutatoData crabAndHippo = MutatoData.CombineMutatos(crab, hippo);
    MutatoData pandaAndElephant = MutatoData.CombineMutatos(panda, elephant);

    MutatoData complete = MutatoData.CombineMutatos(batAndLizard, crabAndHippo);
    MutatoData combined = MutatoData.CombineMutatos(pandaAndElephant, complete);

    StartCoroutine(GetComponent<Mutato>().Generate(combined));
  }

  // Update is called once per frame
  private void Update ()
  {
  }
}
