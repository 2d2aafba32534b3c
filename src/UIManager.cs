/*
 * Every frame writes the player's hp into textLife, and shows 0 when there is no player instance
 * or the player is inactive in the hierarchy.
 */
using UnityEngine;

/// <summary>
/// 界面管理器，显示玩家生命值等信息
/// </summary>
public class UIManager : Singleton<UIManager> {

	public DoubleText textLife;
    public DoubleText textTime;
    public DoubleText textCoin;
    public DoubleText textScore;
    public DoubleText textBestScore;

    public GameObject gameOverPanel;
    public CanvasGroup fadePanel;

    private void Update() {
        UpdatePlayerLife();
    }

    private void UpdatePlayerLife() {
        int lifeValue = 0;
        if (Player.instance != null && Player.instance.gameObject.activeInHierarchy) {
            lifeValue = Player.instance.hp;
        }
        textLife.text = lifeValue.ToString();
    }
}
