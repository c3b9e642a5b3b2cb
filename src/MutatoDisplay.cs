/*
 * Shows a fixed mutato built from the inspector trait fields. Once SaveManager reports it is
 * initialized, DisplayMutato copies each field into a new MutatoData, spawns the prefab as a
 * kinematic child of this object, and starts its Generate coroutine. Ticking _regenerate destroys
 * the shown mutato and builds a new one on the next frame, then clears the flag.
 */
using UnityEngine;


public class MutatoDisplay : MonoBehaviour
{
  [SerializeField]
  private MutatoData.Type _body;
  [SerializeField]
  private MutatoData.Type _frontLegs;
  [SerializeField]
  private MutatoData.Type _backLegs;
  [SerializeField]
  private MutatoData.Type _arms;
  [SerializeField]
  private MutatoData.Type _eyes;
  [SerializeField]
  private MutatoData.Type _ears;
  [SerializeField]
  private MutatoData.Type _tail;
  [SerializeField]
  private MutatoData.Type _forehead;
  [SerializeField]
  private MutatoData.Type _mouth;
  [SerializeField]
  private MutatoData.Type _nose;
  [SerializeField]
  private MutatoData.Type _voice;
  [SerializeField]
  private MutatoData.Type _primaryColor;
  [SerializeField]
  private MutatoData.Type _secondaryColor;
  [SerializeField]
  private MutatoData.Type _tertiaryColor;

  [SerializeField]
  private GameObject _mutatoPrefab;
  [SerializeField]
  private bool _regenerate;

  private GameObject _mutato;

  private void Awake()
  {
    // The first display waits for SaveManager's initialization event instead of being built in
    // Start.
    SaveManager.OnInitialized += DisplayMutato;
  }

  private void Update()
  {
    if (_regenerate) {
      if (_mutato != null) {
        Destroy(_mutato);
      }

      DisplayMutato();
      _regenerate = false;
    }
  }

  private void DisplayMutato()
  {
    MutatoData data = new MutatoData();
    data.body = _body;
    data.frontLegs = _frontLegs;
    data.backLegs = _backLegs;
    data.arms = _arms;
    data.eyes = _eyes;
    data.ears = _ears;
    data.tail = _tail;
    data.forehead = _forehead;
    data.mouth = _mouth;
    data.nose = _nose;
    data.voice = _voice;
    // Colors are TraitType values that pair the color trait with a type, while the parts take the
    // type directly.
    data.primaryColor = new TraitType(MutatoData.Trait.PrimaryColor, _primaryColor);
    data.secondaryColor = new TraitType(MutatoData.Trait.SecondaryColor, _secondaryColor);
    data.tertiaryColor = new TraitType(MutatoData.Trait.TertiaryColor, _tertiaryColor);

    GameObject mutato = Instantiate(_mutatoPrefab, transform.position, transform.rotation);
    Mutato mutatoScript = mutato.GetComponent<Mutato>();
    // Kinematic, so forces and gravity do not move the displayed mutato away from this transform.
    mutatoScript.GetComponent<Rigidbody>().isKinematic = true;
    mutatoScript.transform.parent = this.transform;
    _mutato = mutato;

    StartCoroutine(mutatoScript.Generate(data));
  }
}
