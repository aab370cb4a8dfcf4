/*
 * Applies a saved selection, read once in Awake from PlayerPrefs, to this object. It either swaps
 * the skinned mesh's main texture or activates one of several item objects, and weapons use their
 * own index rule.
 */
using UnityEngine;

public class EnableSeletedItem : MonoBehaviour
{

        public bool TextureType;
        public string ItemPlayerPrefName;

        private int ItemNumber;
        public GameObject[] Items;
        public Texture[] TextureItems;

        public GameObject defaultWeapon;
        void Awake()
        {
            // Gets the saved value
            ItemNumber = PlayerPrefs.GetInt("Selected" + ItemPlayerPrefName, 0);

            // In texture mode the saved index goes straight into TextureItems, so 0 picks the
            // first texture.
            if (TextureType)
            {
                // If it's only a texture change then change the texture
                gameObject.GetComponent<SkinnedMeshRenderer>().material.mainTexture = TextureItems[ItemNumber];
            }
            else if (ItemNumber > 0 && ItemPlayerPrefName == "Weapon")
            {
                // Enable the item selected
                Items[ItemNumber-1].SetActive(true);
            }
            else if (ItemNumber.Equals(0) && ItemPlayerPrefName == "Weapon")
            {
                // A weapon saved as 0 shows the separate default weapon. Higher values are shifted
                // by one in the branch above, so a saved 2 activates Items[1].
                defaultWeapon.SetActive(true);
            }
            else if (ItemPlayerPrefName != "Weapon")
            {
                // Other item kinds index Items directly. Every entry is deactivated first, so only
                // the saved one ends up active.
                foreach (var item in Items)
                {
                    item.SetActive(false);
                }
                Items[ItemNumber].SetActive(true);
            }
        }
}
