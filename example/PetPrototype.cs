using System;
using FenleRel.PetBehaviourPrototype;
using UnityEngine;

namespace MutatoExample
{
    /// <summary>
    /// Builds the pet-behaviour prototype's scene as its Unity scene would hold it: a floor on the "Flat Surface"
    /// layer, three pets, a feather stick whose feather is on the "Sticky Object" layer, a laser pointer with its
    /// light, a target and the player rig. Built inactive and woken at once, as a scene load does; each
    /// PetController then starts itself. The fields are handles to what was built.
    /// </summary>
    public class PetPrototype
    {
        public GameObject root;
        public GameObject floor;
        public PetController[] pets;

        public FeatherStick featherStick;
        public InteractableToyPiece featherStickHandle;
        public InteractableToyPiece feather;

        public LaserPointer laserPointer;
        public InteractableToyPiece laserPointerPiece;
        public Light laserLight;

        public Target target;

        public VRPlayer player;
        public VRHand[] hands;
        public Transform headset;

        /// <summary>
        /// Call after EngineHost.NewScene().
        /// </summary>
        public static PetPrototype Build()
        {
            PetPrototype scene = new PetPrototype();

            scene.root = new GameObject("PetBehaviourPrototype");
            scene.root.SetActive(false);

            scene.floor = Ship.Child(scene.root, "Floor", new Vector3(0f, -0.05f, 0f));
            scene.floor.layer = LayerMask.NameToLayer("Flat Surface");
            scene.floor.AddComponent<BoxCollider>().size = new Vector3(6f, 0.1f, 6f);

            scene.pets = new PetController[]
            {
                BuildPet(scene.root, "Pet 1", new Vector3(-0.6f, 0f, 0.3f)),
                BuildPet(scene.root, "Pet 2", new Vector3(0.6f, 0f, 0.3f)),
                BuildPet(scene.root, "Pet 3", new Vector3(0f, 0f, -0.5f))
            };

            BuildFeatherStick(scene);
            BuildLaserPointer(scene);
            BuildTarget(scene);
            BuildPlayer(scene);

            scene.root.SetActive(true);
            return scene;
        }

        private static PetController BuildPet(GameObject parent, string name, Vector3 position)
        {
            GameObject pet = Ship.Child(parent, name, position);

            Rigidbody rigidBody = pet.AddComponent<Rigidbody>();
            rigidBody.isKinematic = true;

            BoxCollider collider = pet.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, 0.1f, 0f);
            collider.size = new Vector3(0.2f, 0.2f, 0.2f);

            NavMeshAgent agent = pet.AddComponent<NavMeshAgent>();
            agent.speed = 0.5f;

            pet.AddComponent<AudioSource>();
            pet.AddComponent<VRThrowable>();

            PetController controller = pet.AddComponent<PetController>();
            Ship.Set(controller, "_slimeSounds", Clips(name + " slime", 3, 0.4f));
            Ship.Set(controller, "_movementSounds", Clips(name + " movement", 3, 0.3f));
            Ship.Set(controller, "_biteSounds", Clips(name + " bite", 2, 0.3f));
            Ship.Set(controller, "_distressSound", Ship.Clip(name + " distress", 0.8f));
            return controller;
        }

        /// <summary>
        /// The stick is the toy's root and the grabbed piece: the hand parents what it holds, so the feather at the
        /// tip stays under the FeatherStick while held. The feather is the piece pets bite and cling to ("Sticky
        /// Object"), and it plays the swing sounds.
        /// </summary>
        private static void BuildFeatherStick(PetPrototype scene)
        {
            GameObject stick = Ship.Child(scene.root, "FeatherStick", new Vector3(0.8f, 0.02f, -0.6f));
            stick.AddComponent<Rigidbody>().isKinematic = true;
            BoxCollider stickCollider = stick.AddComponent<BoxCollider>();
            stickCollider.center = new Vector3(0f, 0f, 0.25f);
            stickCollider.size = new Vector3(0.03f, 0.03f, 0.5f);
            stick.AddComponent<AudioSource>();
            stick.AddComponent<VRThrowable>();

            GameObject featherObject = Ship.Child(stick, "Feather", new Vector3(0f, 0f, 0.7f));
            featherObject.layer = LayerMask.NameToLayer("Sticky Object");
            featherObject.AddComponent<BoxCollider>().size = new Vector3(0.08f, 0.04f, 0.12f);
            featherObject.AddComponent<AudioSource>();
            Transform attackTarget = Ship.Child(featherObject, "AttackTarget", Vector3.zero).transform;

            scene.featherStickHandle = stick.AddComponent<InteractableToyPiece>();
            SetToyPieceSounds(scene.featherStickHandle, Clips("stick pick up", 2, 0.3f), Clips("stick impact", 2, 0.3f), new AudioClip[0], null, 0f);

            scene.feather = featherObject.AddComponent<InteractableToyPiece>();
            SetToyPieceSounds(scene.feather, new AudioClip[0], Clips("feather impact", 2, 0.2f), Clips("feather swing", 3, 0.4f), featherObject.transform, 0.05f);

            scene.featherStick = stick.AddComponent<FeatherStick>();
            SetToy(scene.featherStick, true, true, false, attackTarget);
        }

        /// <summary>
        /// The pointer is itself the grabbed piece (LaserPointer's Awake hides ToyBase's, so only the hand's own
        /// messages reach its ToyBase); its light is the spot pets chase and pounce on.
        /// </summary>
        private static void BuildLaserPointer(PetPrototype scene)
        {
            GameObject pointer = Ship.Child(scene.root, "LaserPointer", new Vector3(-0.8f, 0.3f, -0.8f));
            pointer.transform.rotation = Quaternion.Euler(30f, 20f, 0f);
            pointer.AddComponent<Rigidbody>().isKinematic = true;
            pointer.AddComponent<BoxCollider>().size = new Vector3(0.03f, 0.03f, 0.15f);
            pointer.AddComponent<AudioSource>();
            pointer.AddComponent<VRThrowable>();

            Transform emitter = Ship.Child(pointer, "Emitter", new Vector3(0f, 0f, 0.08f)).transform;
            GameObject light = Ship.Child(pointer, "LaserLight", new Vector3(0f, 0f, 0.1f));
            scene.laserLight = light.AddComponent<Light>();

            scene.laserPointerPiece = pointer.AddComponent<InteractableToyPiece>();
            SetToyPieceSounds(scene.laserPointerPiece, Clips("laser click", 1, 0.1f), Clips("laser impact", 2, 0.2f), new AudioClip[0], null, 0f);

            scene.laserPointer = pointer.AddComponent<LaserPointer>();
            SetToy(scene.laserPointer, true, true, false, light.transform);
            Ship.Set(scene.laserPointer, "_laserLight", scene.laserLight);
            Ship.Set(scene.laserPointer, "_laserLightEmitter", emitter);
        }

        private static void BuildTarget(PetPrototype scene)
        {
            GameObject target = Ship.Child(scene.root, "Target", new Vector3(0f, 0.6f, 2f));
            target.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            target.AddComponent<SphereCollider>();
            target.AddComponent<AudioSource>();
            ParticleSystem particles = Ship.Child(target, "Burst", Vector3.zero).AddComponent<ParticleSystem>();

            scene.target = target.AddComponent<Target>();
            Ship.Set(scene.target, "_particles", particles);
            Ship.Set(scene.target, "_startSound", Ship.Clip("target start", 0.5f));
            Ship.Set(scene.target, "_explosion1Sound", Ship.Clip("target explosion 1", 1f));
            Ship.Set(scene.target, "_explosion2Sound", Ship.Clip("target explosion 2", 1.5f));
        }

        private static void BuildPlayer(PetPrototype scene)
        {
            GameObject player = Ship.Child(scene.root, "Player", new Vector3(0f, 0f, -1.5f));
            scene.headset = Ship.Child(player, "Headset", new Vector3(0f, 1.6f, 0f)).transform;
            scene.headset.gameObject.AddComponent<Camera>();

            VRHand left = Ship.Child(player, "LeftHand", new Vector3(-0.2f, 1.1f, 0.3f)).AddComponent<VRHand>();
            left.startingHandType = VRHand.HandType.Left;
            VRHand right = Ship.Child(player, "RightHand", new Vector3(0.2f, 1.1f, 0.3f)).AddComponent<VRHand>();
            right.startingHandType = VRHand.HandType.Right;
            scene.hands = new VRHand[] { left, right };

            scene.player = player.AddComponent<VRPlayer>();
            scene.player.hands = scene.hands;
            scene.player.hmdTransform = scene.headset;
        }

        private static void SetToy(ToyBase toy, bool canBeAttacked, bool onlyAttackIfHeld, bool checkForVisibility, Transform attackTarget)
        {
            Ship.Set(toy, "_canBeAttacked", canBeAttacked);
            Ship.Set(toy, "_onlyAttackIfHeld", onlyAttackIfHeld);
            Ship.Set(toy, "_checkForVisibility", checkForVisibility);
            Ship.Set(toy, "_attackTarget", attackTarget);
            Ship.Set(toy, "_pickUpSounds", new AudioClip[0]);
            Ship.Set(toy, "_impactSounds", new AudioClip[0]);
            Ship.Set(toy, "_velocityChangeSounds", new AudioClip[0]);
        }

        private static void SetToyPieceSounds(InteractableToyPiece piece, AudioClip[] pickUp, AudioClip[] impact, AudioClip[] velocityChange, Transform velocityCheckObject, float velocityChangeThreshold)
        {
            Ship.Set(piece, "_pickUpSounds", pickUp);
            Ship.Set(piece, "_impactSounds", impact);
            Ship.Set(piece, "_velocityChangeSounds", velocityChange);
            Ship.Set(piece, "_velocityCheckObject", velocityCheckObject);
            Ship.Set(piece, "_velocityChangeThreshold", velocityChangeThreshold);
        }

        private static AudioClip[] Clips(string name, int count, float seconds)
        {
            AudioClip[] clips = new AudioClip[count];
            for (int i = 0; i < count; i++)
            {
                clips[i] = Ship.Clip(name + " " + (i + 1), seconds);
            }
            return clips;
        }
    }
}
