/*
 * Mirrors a container's contents on the shelf model. Start collects the direct children named
 * "slot", and FixedUpdate watches the inventory's total weight. When the weight changes, every
 * shown item is hidden, then each item is matched to a slot child named after its drop prefab.
 * activeItems records which object is currently shown at each slot index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NorlaTia
{
    public partial class TopMetal : MonoBehaviour
    {
        public int prevAmount = 0;
        public List<GameObject> shelfSlots = new List<GameObject>();
        /// <summary>
        /// Holds the object shown at each slot index; index i pairs with shelfSlots[i].
        /// </summary>
        public GameObject[] activeItems = new GameObject[24];
        /// <summary>
        /// Starts at 0, so an empty container never triggers a first refresh because 0 equals 0.
        /// </summary>
        private float currentWeight = 0;

        void Start()
        {
            piece = GetComponent<Piece>();
            znet = GetComponent<ZNetView>();
            container = GetComponent<Container>();
            if (container == null)
            {
                Debug.Log("container  NOT found");
            }
            else
            {
                // Only direct children named exactly "slot" count, in transform order, and that
                // order fixes the slot indices.
                foreach (Transform child in transform)
                {
                    if (child.name == "slot")
                    {
                        shelfSlots.Add(child.gameObject);
                    }
                }
            }
        }

        private bool compareWeight()
        {
            // Total weight alone drives the refresh, so a change that leaves the total unchanged
            // is not picked up.
            float weight = inventory.GetTotalWeight();
            if (weight != currentWeight)
            {
                currentWeight = weight;
                return true;
            }
            return false;
        }

        void FixedUpdate()
        {
            // Fetched lazily and retried each step until the container's inventory is available.
            if (inventory == null)
            {
                inventory = container.m_inventory;
            }
            if (inventory != null && znet.IsValid())
            {
                if (compareWeight())
                {
                    List<ItemDrop.ItemData> items = inventory.GetAllItems();
                    int count = items.Count;
                    // Everything is hidden first, so slots beyond the new item count end up empty.
                    for (int i = 0; i < activeItems.Length; i++)
                    {
                        if (activeItems[i] != null)
                        {
                            activeItems[i].SetActive(false);
                            activeItems[i] = null;
                        }
                    }
                    if (count > 0)
                    {
                        int offset = 1;
                        foreach (ItemDrop.ItemData item in items)
                        {
                            // Items fill slots in reverse: with 3 items, the first goes to slot 2,
                            // the second to 1 and the third to 0. This needs at least as many
                            // slots as items.
                            int index = count - offset;
                            checkSlot(shelfSlots[index], item.m_dropPrefab.name, index);
                            offset++;
                        }
                    }
                }
            }
        }

        private void checkSlot(GameObject slot, string name, int index)
        {
            // Returns early when the same item is already shown in this slot.
            if (activeItems[index] != null && activeItems[index].name == name)
            {
                return;
            }
            // Looks for a child of the slot named after the item; if none exists, the slot is left
            // empty.
            Transform found = slot.transform.Find(name);
            if (found == null)
            {
                if (activeItems[index] != null)
                {
                    activeItems[index].SetActive(false);
                    activeItems[index] = null;
                }
            }
            else
            {
                if (activeItems[index] != null)
                {
                    activeItems[index].SetActive(false);
                }
                activeItems[index] = found.gameObject;
                activeItems[index].SetActive(true);
            }
        }

    }
}
