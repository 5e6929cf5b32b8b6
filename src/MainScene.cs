/*
 * Builds the game's scene in code, as the engine would load it from the scene and prefab assets: the
 * assets with blank placeholder sprites, the prefabs under the inactive Prefabs object, so that they
 * never run, and the scene objects, each inspector field wired. The scene objects wake once all of
 * them are built.
 */
using System;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// Layer index given to every placed world object; both player masks below are built as 1
    /// &lt;&lt; 6 = 64, so their queries match that one layer and nothing else.
    /// </summary>
    public const int InteractableLayer = 6;

    public static void Load()
    {
        // Tears down whatever an earlier Load built, including a running network session, so Load
        // can be called again on a fresh scene.
        Host.NewScene();

        // Assets
        var playerStats = Asset<EntityCore>("Player");
        var wood = Asset<ItemSO>("Wood");
        wood.category = ItemSO.ItemCategory.Material;
        // Wood stacks up to 64 per slot; tools are capped at 1 in Tool, so each tool fills a slot
        // of its own.
        wood.maxStack = 64;
        var axe = Tool("Axe", ToolSO.ToolType.Axe);
        var pickaxe = Tool("Pickaxe", ToolSO.ToolType.Pickaxe);
        // The tree takes three hits and only accepts Chop, the rock two hits and only Mine.
        var tree = WorldObject("Tree", ObjectSO.InteractionType.Chop, 3);
        var rock = WorldObject("Rock", ObjectSO.InteractionType.Mine, 2);

        // Prefabs
        var prefabs = Make("Prefabs", null).transform;

        var item = Make("InventoryItem", prefabs, typeof(Image), typeof(InventoryItem));
        var inventoryItem = item.GetComponent<InventoryItem>();
        inventoryItem.image = item.GetComponent<Image>();
        // The quantity label is a child of the item, so it moves and is destroyed with it.
        inventoryItem.quantityShow = Make("Quantity", item.transform, typeof(Text)).GetComponent<Text>();

        var inventoryUI = Make("InventoryUI", prefabs, typeof(Canvas), typeof(InventoryManager));
        var manager = inventoryUI.GetComponent<InventoryManager>();
        // This field takes the whole InventoryUI object, not its InventoryManager component.
        Make("Background", inventoryUI.transform, typeof(Image), typeof(InventoryBackground)).GetComponent<InventoryBackground>().InventoryManager = inventoryUI;
        var toolbar = Make("Toolbar", inventoryUI.transform);
        var storage = Make("Storage", inventoryUI.transform);
        // Storage starts hidden, so of the eighteen slots only the toolbar's nine are shown at
        // first.
        storage.SetActive(false);
        manager.toolbarParent = toolbar.transform;
        manager.mainParent = storage.transform;
        // Toolbar slots come first, so indices 0 to 8 are the toolbar's Slot1 to Slot9 and 9 to 17
        // are storage's.
        manager.InventorySlots = Slots(toolbar).Concat(Slots(storage)).ToArray();
        manager.Prefab = item;
        // The manager's item1 and item2 fields are given the axe and the wood assets.
        manager.item1 = axe;
        manager.item2 = wood;

        var droppedItem = Make("DroppedItem", prefabs, typeof(NetworkObject), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(WorldDroppedItem));
        // A trigger of half a tile reports overlaps without blocking whatever walks over the
        // dropped item.
        droppedItem.GetComponent<BoxCollider2D>().isTrigger = true;
        droppedItem.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);

        var playerCamera = Make("PlayerCamera", prefabs, typeof(CinemachineCamera));

        var player = Make("Player", prefabs, typeof(NetworkObject), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PlayerController),
            typeof(InteractionEngine), typeof(ClientNetworkTransform), typeof(ClientNetworkAnimator));
        // The tag lets the player be found by tag rather than by a reference.
        player.tag = "Player";
        player.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        var top = Make("Top", player.transform, typeof(SpriteRenderer), typeof(Animator), typeof(FollowParent));
        // Top starts half a tile above the player, and FollowParent is given the same offset, so
        // the place it holds matches where it begins.
        top.transform.localPosition = new Vector3(0, 0.5f);
        top.GetComponent<FollowParent>().target = player.transform;
        top.GetComponent<FollowParent>().offset = new Vector3(0, 0.5f);
        // Bottom stays at the player's own origin, with no offset.
        var bottom = Make("Bottom", player.transform, typeof(SpriteRenderer), typeof(Animator));
        var controller = player.GetComponent<PlayerController>();
        // The EntityCore asset is shared: every player spawned from this prefab reads the same
        // base stats object.
        controller.baseStats = playerStats;
        controller.topPart = top.GetComponent<Animator>();
        controller.bottomPart = bottom.GetComponent<Animator>();
        controller.playerCameraPrefab = playerCamera;
        var playerInventory = player.GetComponent<PlayerInventory>();
        playerInventory.InventoryUI = inventoryUI;
        playerInventory.WorldDroppedItemPrefab = droppedItem;
        // Both interaction components get the same mask, so each sees exactly the objects that
        // Place puts on layer 6.
        player.GetComponent<InteractionEngine>().interactableMask = 1 << InteractableLayer;
        player.GetComponent<PlayerInteract>().interactableMask = 1 << InteractableLayer;

        // Scene objects
        var mainCamera = Make("Main Camera", null, typeof(Camera));
        // The MainCamera tag is what Camera.main looks for; the console's mouse command converts
        // world points through it.
        mainCamera.tag = "MainCamera";
        // Set back to z = -10 so the 2D objects at z = 0 lie in front of it.
        mainCamera.transform.position = new Vector3(0, 0, -10);

        var networkManager = Make("NetworkManager", null, typeof(NetworkManager), typeof(UnityTransport));
        // The player prefab under the inactive Prefabs root is what the network manager copies for
        // each player it spawns.
        networkManager.GetComponent<NetworkManager>().NetworkConfig.PlayerPrefab = player;

        var worldObjectDB = Make("WorldObjectDB", null, typeof(WorldObjectDB));
        // All five assets go into one array of WorldObjectSO, so items, tools and world objects
        // share that base type.
        worldObjectDB.GetComponent<WorldObjectDB>().allObjects = new WorldObjectSO[] { wood, axe, pickaxe, tree, rock };

        // The console host finds this object by the name "Launcher" to set its port from the
        // command line.
        var launcher = Make("Launcher", null, typeof(Canvas), typeof(NetworkLauncher));
        var networkLauncher = launcher.GetComponent<NetworkLauncher>();
        networkLauncher.ipInputField = Make("IpField", launcher.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        networkLauncher.hostButton = Make("HostButton", launcher.transform, typeof(Button)).GetComponent<Button>();
        networkLauncher.clientButton = Make("ClientButton", launcher.transform, typeof(Button)).GetComponent<Button>();
        networkLauncher.statusText = Make("Status", launcher.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

        var log = Make("Log", null, typeof(Canvas));
        var logger = Make("Label", log.transform, typeof(TextMeshProUGUI), typeof(UILogger)).GetComponent<UILogger>();
        logger.logText = logger.GetComponent<TextMeshProUGUI>();
        // The clear button calls the logger's ClearLog directly through its onClick listener.
        Make("ClearButton", log.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(logger.ClearLog);

        var dropdowns = Make("Dropdowns", null, typeof(Canvas), typeof(DropdownSample));
        var sample = dropdowns.GetComponent<DropdownSample>();
        // SetField writes the sample's fields by name, non-public ones included, as the scene
        // loader would.
        Host.SetField(sample, "dropdownWithoutPlaceholder", Make("Dropdown", dropdowns.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>());
        var withPlaceholder = Make("PlaceholderDropdown", dropdowns.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
        // Set to -1 before wiring, so this dropdown starts with no option chosen.
        withPlaceholder.value = -1;
        Host.SetField(sample, "dropdownWithPlaceholder", withPlaceholder);
        Host.SetField(sample, "text", Make("Label", dropdowns.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        Make("Button", dropdowns.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(sample.OnButtonClick);

        // Put a little off their tiles (2, 0) and (-2, 0), as dropped by hand in an editor.
        var sceneObjects = new[] { mainCamera, networkManager, worldObjectDB, launcher, log, dropdowns,
            Place(tree, new Vector3(2.2f, -0.3f)), Place(rock, new Vector3(-1.8f, 0.2f)) };
        // The objects activate in the array's order; the prefabs are not in it, so they stay
        // inactive.
        foreach (var sceneObject in sceneObjects)
        {
            sceneObject.SetActive(true);
        }
    }

    // A root is made inactive, so that nothing in it wakes before its fields are set.
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
        }
        else
        {
            // Passing false keeps the child's local position at zero, so it starts at its parent's
            // origin rather than at world zero.
            go.transform.SetParent(parent, false);
        }
        // Components are added in the order given; on a root this happens while it is still
        // inactive.
        foreach (var component in components)
        {
            go.AddComponent(component);
        }
        return go;
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        // Only world-object assets get an id, a name and sprites; the player's EntityCore asset
        // keeps only its asset name.
        if (asset is WorldObjectSO worldObject)
        {
            // The id and the shown name are the same string, for example "Axe" for both.
            worldObject.objectID = worldObject.objectName = name;
            // One placeholder sprite, named after the asset, is shared by the world, collision and
            // inventory fields.
            worldObject.worldSprite = worldObject.worldCollisionSprite = worldObject.inventoryIcon = new Sprite { name = name };
        }
        return asset;
    }

    static ToolSO Tool(string name, ToolSO.ToolType type)
    {
        var tool = Asset<ToolSO>(name);
        tool.toolType = type;
        // A stack size of 1 keeps each tool in its own slot.
        tool.maxStack = 1;
        return tool;
    }

    static ObjectSO WorldObject(string name, ObjectSO.InteractionType interaction, int maxHitPoints)
    {
        var worldObject = Asset<ObjectSO>(name);
        // Each world object gets exactly one allowed interaction.
        worldObject.possibleInteractions = new[] { interaction };
        worldObject.maxHitPoints = maxHitPoints;
        return worldObject;
    }

    static InventorySlot[] Slots(GameObject parent)
    {
        // Range(1, 9) yields 1 to 9, so each parent gets Slot1 to Slot9.
        return Enumerable.Range(1, 9).Select(i =>
        {
            var slot = Make("Slot" + i, parent.transform, typeof(Image), typeof(InventorySlot)).GetComponent<InventorySlot>();
            slot.image = slot.GetComponent<Image>();
            // Yellow marks the selected slot and white the others.
            slot.selected = Color.yellow;
            slot.notSelected = Color.white;
            return slot;
        }).ToArray();
    }

    // A world object on the interactable layer whose collider covers its tile, with a trunk and leaves that fade.
    static GameObject Place(ObjectSO data, Vector3 position)
    {
        // Made as an inactive root like the scene objects, so it wakes only in Load's final loop.
        var go = Make(data.name, null, typeof(NetworkObject), typeof(BoxCollider2D), typeof(InteractableObject), typeof(InteractableVisual), typeof(TileSnapper));
        go.layer = InteractableLayer;
        go.transform.position = position;
        // Offsetting by half a tile centres the box on the tile whose lower-left corner is the
        // object's position.
        go.GetComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.5f);
        var trunk = Make("Trunk", go.transform, typeof(SpriteRenderer), typeof(YSort));
        // The trunk sits at the tile's centre, (0.5, 0.5) from the object's position.
        trunk.transform.localPosition = new Vector3(0.5f, 0.5f);
        var leaves = Make("Leaves", go.transform, typeof(SpriteRenderer), typeof(YSort), typeof(BoxCollider2D), typeof(FadeWhenBehind));
        // The leaves sit one tile above the trunk; their 2 by 2 trigger spans x from -0.5 to 1.5
        // and y from 0.5 to 2.5 relative to the object.
        leaves.transform.localPosition = new Vector3(0.5f, 1.5f);
        // As a trigger, the leaves' box reports overlaps without blocking movement.
        leaves.GetComponent<BoxCollider2D>().isTrigger = true;
        leaves.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
        var visual = go.GetComponent<InteractableVisual>();
        visual.CollisionPart = trunk;
        visual.FadePart = leaves;
        var interactable = go.GetComponent<InteractableObject>();
        interactable.objectData = data;
        // The visual and the interactable both get the trunk as their collision part, and the
        // visual also gets the leaves as its fade part.
        interactable.CollisionPart = trunk;
        // The interactable's visual field is non-public, so it is set by name.
        Host.SetField(interactable, "visual", visual);
        return go;
    }
}
