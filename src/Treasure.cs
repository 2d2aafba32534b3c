/*
 * Shop item that sells the upgrade named by key for price coins. Ownership is stored in
 * PlayerPrefs as key = 1, so Start destroys a treasure that was already bought and reapplies its
 * upgrade. Each frame, Update hides the labels until any prerequisite is owned. While the player
 * stands inside the trigger, pressing Up or Down attempts the purchase, and PurchaseEffect then
 * changes PlayerController or Player fields according to key.
 */
using UnityEngine;

/// <summary>
/// 宝箱：玩家花费金币购买技能或属性
/// </summary>
public class Treasure : MonoBehaviour {
    public string key;
    public int price;
    public TextMesh textPrice;

    public TextMesh textName;
    public Transform purchaseEffectPrefab;
    private bool isPlayerEntered;

    void Start() {
        textPrice.text = price.ToString();
        CheckPurchase();
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.CompareTag("Player")) {
            isPlayerEntered = true;
        }
    }

    void OnTriggerExit2D(Collider2D col) {
        if (col.CompareTag("Player")) {
            isPlayerEntered = false;
        }
    }

    //当玩家触碰到宝箱时显示提示；按上或下购买，成功就删盒子
    void Update() {
        bool isAvailable = true;
        // Triple Jump requires Double Jump to be owned, and Sword LV3 requires Sword LV2.
        if(key == "Triple Jump" && PlayerPrefs.GetInt("Double Jump", 0) != 1) {
            isAvailable = false;
        } else if(key == "Sword LV3" && PlayerPrefs.GetInt("Sword LV2", 0) != 1) {
            isAvailable = false;
        }
        textPrice.gameObject.SetActive(isAvailable);
        textName.gameObject.SetActive(isAvailable);

        if (isPlayerEntered && isAvailable) {
            // Holding Up or Down retries the purchase every frame. With too few coins nothing
            // changes; after a purchase the object is destroyed, so the price is charged once.
            if (GameInputManager.GetInputDirection(InputDirection.Up) || GameInputManager.GetInputDirection(InputDirection.Down)) {
                TryPurchase();
            }
        }
    }

    private void CheckPurchase() {
        if (PlayerPrefs.GetInt(key, 0) == 1) {
            // Destroy takes effect at the end of the frame, so PurchaseEffect below still runs on
            // this object.
            Destroy(gameObject);
            PurchaseEffect();
        }
    }

    private void TryPurchase() {
        if (GameManager.instance.coin >= price) {
            GameManager.instance.coin -= price;
            PlayerPrefs.SetInt(key, 1);
            OnPurchase();
            PurchaseEffect();
        }
    }

    private void OnPurchase() {
        if (purchaseEffectPrefab != null) {
            ObjectPool.Spawn(purchaseEffectPrefab, Player.instance.transform.position);
        }
        Destroy(gameObject);
    }

    //购买后对玩家生效
    private void PurchaseEffect() {
        if(Player.instance != null) {
            PlayerController controller = Player.instance.GetComponent<PlayerController>();
            //技能属性解锁
            if(key == "Wall Jump") {
                controller.canWallJump = PlayerPrefs.GetInt("Wall Jump", 0) == 1;
            } else if(key == "Double Jump") {
                //能二段跳但没有三段跳就只能二段
                if(PlayerPrefs.GetInt("Double Jump", 0) == 1 && PlayerPrefs.GetInt("Triple Jump", 0) != 1) {
                    controller.maxJumpCount = 2;
                }
            } else if(key == "Triple Jump") {
                if(PlayerPrefs.GetInt("Triple Jump", 0) == 1) {
                    controller.maxJumpCount = 3;
                }
            } else if(key == "Sword LV2") {
                if(PlayerPrefs.GetInt("Sword LV2", 0) == 1 && PlayerPrefs.GetInt("Sword LV3", 0) != 1) {
                    controller.projectilePrefab = controller.projectilePrefabLv2;
                }
            } else if(key == "Sword LV3") {
                if(PlayerPrefs.GetInt("Sword LV3", 0) == 1) {
                    controller.projectilePrefab = controller.projectilePrefabLv3;
                }
            }

            //基础属性解锁，key包含“Life”时加一个生命值上限并回满
            if(key.Contains("Life")) {
                Player.instance.hpMax += 1;
                Player.instance.hp = Player.instance.hpMax;
            }
        }
    }
}
