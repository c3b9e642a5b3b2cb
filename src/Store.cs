/*
 * A store fixture that sells items and pushes away objects dropped into it. A buy from the screen
 * either records currency, spawns a Mutato, or spawns a floor object. It checks the floor limits
 * first and takes the price only when the buy goes ahead. Spawned items follow the waypoint path
 * and are thrown out. A body entering the trigger is held, turned, and ejected with a sound.
 * During each sequence the store collider and screen are turned off, and _currentObject marks the
 * ejection in progress. Cleanup and ReleaseMutato stop the coroutines and put that state back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Store : FloorObject, IMutatoController
{
    [SerializeField]
    private Transform[] _wayPoints;

    /// <summary>
    /// Each entry is the travel time to the waypoint with the same index, so there must be at least
    /// as many entries as waypoints.
    /// </summary>
    [SerializeField]
    private float[] _wayPointTimes;

    [SerializeField]
    private AudioClip _dispenseSound;

    [SerializeField]
    private AudioClip _errorSound;

    [SerializeField]
    private AudioClip _ejectSound;

    private StoreScreen _storeScreen;
    private GameObject _currentObject;
    private AudioSource _audioSource;

    private void Awake()
    {
        _storeScreen = transform.Find("Store Screen").GetComponent<StoreScreen>();
        _audioSource = transform.Find("AudioSource").GetComponent<AudioSource>();
    }

    public override void InitializeFloorObjectData(FloorObjectData floorObjectData)
    {
        base.InitializeFloorObjectData(floorObjectData);

        // These flags make the store fixed in place but repairable.
        floorObjectData.isMoveable = false;
        floorObjectData.isPinnable = false;
        floorObjectData.isRepairable = true;
    }

    public override void Setup(FloorObjectData floorObjectData)
    {
        base.Setup(floorObjectData);

        _storeScreen.Setup(OnBuyButtonPressed);
    }

    public override void Cleanup()
    {
        base.Cleanup();

        _storeScreen.Cleanup();

        // Stopping coroutines in the middle of a sequence would leave the collider off, so it is
        // enabled again here.
        StopAllCoroutines();
        _currentObject = null;
        GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Called when a mutato leaves the store's control. The coroutines are stopped only if it is
    /// the one being ejected right now; with no object in progress nothing happens.
    /// </summary>
    public void ReleaseMutato(Mutato mutato)
    {
        if (_currentObject != null && _currentObject.GetComponent<Mutato>() == mutato)
        {
            // This stops every coroutine on the store, including a running tube animation, so the
            // screen and trigger collider are enabled again here.
            StopAllCoroutines();
            _currentObject = null;
            _storeScreen.Enable();
            GetComponent<Collider>().enabled = true;
        }
    }

    private void OnBuyButtonPressed(StoreItemStaticData storeItemStaticData)
    {
        switch (storeItemStaticData.type)
        {
            case ObjectType.Currency:
            {
                GameController.Instance.playerData.AddPurchase(storeItemStaticData);
                break;
            }

            case ObjectType.Mutato:
            {
                // When the floor is at its Mutato limit, the early return also skips the price
                // deduction below.
                if (GameController.Instance.currentFloor.floorData.mutatoDatas.Count >= GameController.Instance.maxMutatosPerFloor)
                {
                    _audioSource.PlayOneShot(_errorSound);
                    return;
                }

                StartCoroutine(SpawnMutato(storeItemStaticData.mutatoType));
                GameController.Instance.playerData.UnlockMutato(storeItemStaticData.mutatoType);
                break;
            }

            default:
            {
                FloorData floorData = GameController.Instance.currentFloor.floorData;
                // The count returned for these arguments is compared with the per-floor object
                // limit, and failing this check also keeps the price.
                if (floorData.GetFloorObjectDatas(null, new List<ObjectType>() { ObjectType.ShipFixture, ObjectType.Mutato }).Count >= GameController.Instance.maxObjectsPerFloor)
                {
                    _audioSource.PlayOneShot(_errorSound);
                    return;
                }

                StartCoroutine(SpawnFloorObject(storeItemStaticData));
                GameController.Instance.playerData.AddPurchase(storeItemStaticData);
                break;
            }
        }

        GameController.Instance.playerData.RemoveCurrency(storeItemStaticData.price);
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Only one object is handled at a time, and the store collider is off while one is.
        if (_currentObject != null)
        {
            return;
        }

        Mutato mutato = collider.GetComponent<Mutato>();
        // A stable Mutato matches neither branch and is ignored.
        if (mutato != null && !mutato.isStable)
        {
            _currentObject = mutato.gameObject;
            // The Mutato is made ungrabbable and its behaviours are stopped so nothing else moves
            // it during the sequence.
            _currentObject.GetComponent<Throwable>().Disable();
            mutato.behaviourManager.StopBehaviours();
            StartCoroutine(HandleObjectAdded(1000f));
            GetComponent<Collider>().enabled = false;
            return;
        }
        else if (mutato == null)
        {
            _currentObject = collider.gameObject;
            StartCoroutine(HandleObjectAdded(100f));
            GetComponent<Collider>().enabled = false;
        }
    }

    private IEnumerator HandleObjectAdded(float ejectForce)
    {
        _storeScreen.Disable();

        _currentObject.GetComponent<Collider>().enabled = false;
        _currentObject.GetComponent<Rigidbody>().isKinematic = true;
        _currentObject.transform.position = transform.position;

        // The object is snapped to the store centre, then turned to face the store's forward over
        // 0.25 seconds.
        Quaternion targetRotation = Quaternion.LookRotation(transform.forward);
        yield return StartCoroutine(Auto.RotateTo(_currentObject.transform, targetRotation, 0.25f, EaseType.QuadOut));

        _audioSource.PlayOneShot(_errorSound);

        yield return new WaitForSeconds(0.8f);

        _audioSource.PlayOneShot(_ejectSound);

        yield return new WaitForSeconds(0.2f);

        _currentObject.GetComponent<Collider>().enabled = true;
        _currentObject.GetComponent<Rigidbody>().isKinematic = false;

        // The blast point sits half a unit behind the object along the store's forward, so the
        // object is pushed forward and out.
        Vector3 forcePosition = _currentObject.transform.position - (transform.forward * 0.5f);
        _currentObject.GetComponent<Rigidbody>().AddExplosionForce(ejectForce, forcePosition, 1f);

        // This is cleared before the last wait, so ReleaseMutato no longer matches during that
        // second. The full sequence takes about 2.25 seconds.
        _currentObject = null;

        yield return new WaitForSeconds(1f);

        _storeScreen.Enable();
        GetComponent<Collider>().enabled = true;
    }

    private IEnumerator SpawnFloorObject(StoreItemStaticData storeItemStaticData)
    {
        FloorObjectData floorObjectData = new FloorObjectData();
        floorObjectData.Initialize(storeItemStaticData.type);
        // A new GUID gives every purchase its own object ID, and the object starts at the first
        // waypoint.
        floorObjectData.objectID = Guid.NewGuid().ToString();
        floorObjectData.prefabPath = storeItemStaticData.itemPrefabResourcePath;
        floorObjectData.position = _wayPoints[0].position;
        floorObjectData.rotation = _wayPoints[0].rotation.eulerAngles;

        yield return StartCoroutine(GameController.Instance.SpawnFloorObject(floorObjectData, true, (FloorObject floorObject) =>
        {
            floorObject.InitializeFloorObjectData(floorObjectData);
            // Floor objects are ejected with force 100 and Mutatos with 1000.
            StartCoroutine(HandleTubeAnimation(floorObject.gameObject, 100f));
        }));
    }

    private IEnumerator SpawnMutato(MutatoData.Type type)
    {
        var data = MutatoData.GetParentMutatoData(type);
        yield return StartCoroutine(GameController.Instance.SpawnMutato(data, _wayPoints[0].position, _wayPoints[0].rotation, true, null, false, HandleMutatoSpawned));
    }

    private void HandleMutatoSpawned(Mutato mutato)
    {
        StartCoroutine(HandleTubeAnimation(mutato.gameObject, 1000f));
    }

    private IEnumerator HandleTubeAnimation(GameObject item, float ejectForce)
    {
        _storeScreen.Disable();

        Collider storeCollider = GetComponent<Collider>();
        Collider itemCollider = item.GetComponent<Collider>();
        Rigidbody itemRigidBody = item.GetComponent<Rigidbody>();
        storeCollider.enabled = false;
        itemCollider.enabled = false;
        itemRigidBody.isKinematic = true;

        // Rotation is started without waiting, and the move to the same waypoint is awaited, so
        // both take that waypoint's time.
        for (int i = 0; i < _wayPoints.Length; ++i)
        {
            StartCoroutine(Auto.RotateTo(item.transform, _wayPoints[i].rotation, _wayPointTimes[i], EaseType.Linear));
            // The target is turned into the item's parent space, so the item needs a parent.
            yield return StartCoroutine(Auto.MoveTo(item.transform, item.transform.parent.InverseTransformPoint(_wayPoints[i].position), _wayPointTimes[i], EaseType.Linear));
        }

        itemCollider.enabled = true;
        itemRigidBody.isKinematic = false;

        Vector3 forcePosition = item.transform.position - (transform.forward * 0.5f);
        itemRigidBody.AddExplosionForce(ejectForce, forcePosition, 1f);

        yield return new WaitForSeconds(1f);

        // The screen is told about the purchase only after the item has been ejected and the
        // one-second wait is over.
        _storeScreen.HandleItemPurchased();
        _storeScreen.Enable();
        storeCollider.enabled = true;
    }
}
