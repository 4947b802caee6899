// Stand-in for the game's own classes, in the global namespace as the game has them: only the
// fields and methods that NorlaTia, its start and its tests use.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    public List<GameObject> m_prefabs = new List<GameObject>();

    // The game's own set-up of the scene is not rebuilt; plugins patch this method.
    private void Awake()
    {
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;
        public int m_stack = 1;
    }

    public class SharedData
    {
        public PieceTable m_buildPieces;
        public float m_weight = 1;
    }
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class Piece : MonoBehaviour
{
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources;

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public bool m_recover;
    }
}

public class CraftingStation : MonoBehaviour
{
}

public class Container : MonoBehaviour
{
    public Inventory m_inventory;

    private void Awake() => m_inventory = new Inventory();
}

public class ZNetView : MonoBehaviour
{
    private bool registered;

    // A placed object registers with the network on Awake; a build preview never does.
    private void Awake() => registered = true;

    public bool IsValid() => registered;
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> items = new List<ItemDrop.ItemData>();

    public void AddItem(ItemDrop.ItemData item) => items.Add(item);

    public void RemoveItem(ItemDrop.ItemData item) => items.Remove(item);

    public List<ItemDrop.ItemData> GetAllItems() => items;

    public float GetTotalWeight() => items.Sum(item => item.m_shared.m_weight * item.m_stack);
}
