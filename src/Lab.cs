/*
 * Ties one floor's objects to saved player data. InitializeFloorObjectDatas builds default records
 * keyed by fixed IDs, and Setup later fetches those records by the same IDs and hands each to its
 * object before running the base floor setup. Cleanup tears everything down. A mutato is released
 * from the transporter, the three hand-ins and the store. On evacuation the blast doors are opened
 * first if they are closed, then closed again once the floor reports it is evacuated.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Lab : Floor
{
    /// <summary>
    /// Each ID keys one object's record in the floor data. InitializeFloorObjectDatas and Setup
    /// must use the same ID per object so Setup reads the record that was built for it.
    /// </summary>
    private const string MUTATO_PANEL_ID = "mutatoPanel";
    private const string MUTATO_TRANSPORTER_ID = "mutatoTransporter";
    private const string ORDER_HAND_IN_1_ID = "orderHandIn1";
    private const string ORDER_HAND_IN_2_ID = "orderHandIn2";
    private const string ORDER_HAND_IN_3_ID = "orderHandIn3";
    private const string STORE_ID = "store";
    private const string BLAST_DOORS_ID = "blastDoors";

    [SerializeField]
    private MutatoPanel _mutatoPanel;
    [SerializeField]
    private MutatoTransporter _mutatoTransporter;

    [SerializeField]
    private MutatoOrderHandIn _orderHandIn1;
    [SerializeField]
    private MutatoOrderHandIn _orderHandIn2;
    [SerializeField]
    private MutatoOrderHandIn _orderHandIn3;

    [SerializeField]
    private BankScreen _bankScreen;

    [SerializeField]
    private Store _store;

    [SerializeField]
    private BlastDoors _blastDoors;

    [SerializeField]
    private ElevatorScreen _elevatorScreen;

    /// <summary>
    /// Builds fresh default records, seven in all. Each gets its ID before the object fills in its
    /// own defaults.
    /// </summary>
    public override List<FloorObjectData> InitializeFloorObjectDatas()
    {
        List<FloorObjectData> floorObjectDatas = new List<FloorObjectData>();

        FloorObjectData mutatoPanelData = new FloorObjectData();
        mutatoPanelData.objectID = MUTATO_PANEL_ID;
        _mutatoPanel.InitializeFloorObjectData(mutatoPanelData);
        floorObjectDatas.Add(mutatoPanelData);

        FloorObjectData mutatoTransporterData = new FloorObjectData();
        mutatoTransporterData.objectID = MUTATO_TRANSPORTER_ID;
        _mutatoTransporter.InitializeFloorObjectData(mutatoTransporterData);
        floorObjectDatas.Add(mutatoTransporterData);

        FloorObjectData orderHandIn1Data = new FloorObjectData();
        orderHandIn1Data.objectID = ORDER_HAND_IN_1_ID;
        _orderHandIn1.InitializeFloorObjectData(orderHandIn1Data);
        // This is set after the hand-in's own initialization, so the first hand-in starts repaired
        // whatever it wrote. The second and third keep their own values.
        orderHandIn1Data.isRepaired = true;
        floorObjectDatas.Add(orderHandIn1Data);

        FloorObjectData orderHandIn2Data = new FloorObjectData();
        orderHandIn2Data.objectID = ORDER_HAND_IN_2_ID;
        _orderHandIn2.InitializeFloorObjectData(orderHandIn2Data);
        floorObjectDatas.Add(orderHandIn2Data);

        FloorObjectData orderHandIn3Data = new FloorObjectData();
        orderHandIn3Data.objectID = ORDER_HAND_IN_3_ID;
        _orderHandIn3.InitializeFloorObjectData(orderHandIn3Data);
        floorObjectDatas.Add(orderHandIn3Data);

        FloorObjectData storeData = new FloorObjectData();
        storeData.objectID = STORE_ID;
        _store.InitializeFloorObjectData(storeData);
        floorObjectDatas.Add(storeData);

        // Blast doors use the BlastDoorsData subtype so Setup can cast the stored record back with
        // as. A plain FloorObjectData here would make that cast give null.
        BlastDoorsData blastDoorsData = new BlastDoorsData();
        blastDoorsData.objectID = BLAST_DOORS_ID;
        _blastDoors.InitializeFloorObjectData(blastDoorsData);
        floorObjectDatas.Add(blastDoorsData);

        return floorObjectDatas;
    }

    public override IEnumerator Setup()
    {
        // Fetches this floor's saved data by floorID and stores it in the inherited _floorData.
        _floorData = GameController.Instance.playerData.GetFloorData(floorID);

        _mutatoPanel.Setup(_floorData.GetFloorObjectData(MUTATO_PANEL_ID));
        _mutatoTransporter.Setup(_floorData.GetFloorObjectData(MUTATO_TRANSPORTER_ID));

        // The second argument gives each hand-in its index, 0, 1 or 2, in the same order the three
        // were initialized.
        _orderHandIn1.Setup(_floorData.GetFloorObjectData(ORDER_HAND_IN_1_ID), 0);
        _orderHandIn2.Setup(_floorData.GetFloorObjectData(ORDER_HAND_IN_2_ID), 1);
        _orderHandIn3.Setup(_floorData.GetFloorObjectData(ORDER_HAND_IN_3_ID), 2);

        _store.Setup(_floorData.GetFloorObjectData(STORE_ID));

        _blastDoors.Setup(_floorData.GetFloorObjectData(BLAST_DOORS_ID) as BlastDoorsData);

        _bankScreen.Setup();
        _elevatorScreen.Setup();

        // Base setup runs last, and this coroutine waits for it to finish.
        yield return StartCoroutine(base.Setup());
    }

    public override void Cleanup()
    {
        // Base cleanup runs before the objects clean up, the reverse of Setup's order.
        base.Cleanup();

        _mutatoPanel.Cleanup();
        _mutatoTransporter.Cleanup();

        _orderHandIn1.Cleanup();
        _orderHandIn2.Cleanup();
        _orderHandIn3.Cleanup();

        _bankScreen.Cleanup();

        _blastDoors.Cleanup();

        _store.Cleanup();

        _elevatorScreen.Cleanup();
    }

    public override void ReleaseControlOfMutato(Mutato mutato)
    {
        _mutatoTransporter.ReleaseMutato(mutato);

        _orderHandIn1.ReleaseMutato(mutato);
        _orderHandIn2.ReleaseMutato(mutato);
        _orderHandIn3.ReleaseMutato(mutato);

        _store.ReleaseMutato(mutato);
    }

    protected override void HandleEvacuateFloor(Transform target)
    {
        if (!_blastDoors.isOpen)
        {
            // Declared null first so the lambda can refer to itself and unsubscribe, making it run
            // for one door-open event only.
            Action handler = null;
            handler = () =>
            {
                _blastDoors.onBlastDoorsOpened -= handler;

                // Need to close the doors once evacuations are complete
                onFloorEvacuated += CloseBlastDoorsAfterFloorEvacuation;
                // Evacuation starts only after the doors report they are open.
                base.HandleEvacuateFloor(target);
            };
            // Subscribing before the toggle means an open event raised during ToggleBlastDoors is
            // still caught.
            _blastDoors.onBlastDoorsOpened += handler;
            _blastDoors.ToggleBlastDoors();
        }
        else
        {
            // With the doors already open, evacuation starts at once. No close listener is added,
            // so the doors stay open afterward.
            base.HandleEvacuateFloor(target);
        }
    }

    private void CloseBlastDoorsAfterFloorEvacuation()
    {
        // Clean up the listener 
        onFloorEvacuated -= CloseBlastDoorsAfterFloorEvacuation;

        // This guard stops the toggle from reopening doors that were already closed.
        if (_blastDoors.isOpen)
        {
            _blastDoors.ToggleBlastDoors();
        }
    }
}
