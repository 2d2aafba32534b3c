/*
 * Carries the player upward. Start computes a target height from the level it sits in, and
 * touching it tweens the player there over 3 s, with control and the collider off until the tween
 * completes.
 */
using UnityEngine;
using DG.Tweening;

public class Winger : MonoBehaviour {
	public GameObject flyEffectPrefab;

	private Vector3 targetPosition;

	//根据所在高度计算目标高度，超过最高纪录时隐藏
	void Start() {
        // Rounds y down to a multiple of LevelHeight, with a minimum of 0. For example, with
        // LevelHeight 640 and y 1000, levelBottom is 640 and the target is 640 + 3200 + 640 - 32 =
        // 4448. The x and z values stay 0.
        float levelBottom = Mathf.Floor(transform.position.y / GameManager.LevelHeight) * GameManager.LevelHeight;
        levelBottom = Mathf.Max(levelBottom, 0);
        targetPosition.y = levelBottom + 3200 + GameManager.LevelHeight - 32;

        if (GameManager.instance != null && targetPosition.y > GameManager.instance.bestScore) {
            gameObject.SetActive(false);
        }
	}

	//玩家碰到后被带到目标位置，期间不可操作
	void OnTriggerEnter2D(Collider2D col) {
		if(!col.CompareTag("Player")) {
			return;
		}

		Instantiate(flyEffectPrefab, transform.position, Quaternion.identity);
    	Player.instance.transform.DOMove(targetPosition, 3).OnStart(delegate {
	        gameObject.SetActive(false);
	        Player.instance.GetComponent<PlayerController>().canControl = false;
	        Player.instance.GetComponent<Collider2D>().enabled = false;
	    }).OnComplete(delegate {
	        Player.instance.GetComponent<PlayerController>().canControl = true;
	        Player.instance.GetComponent<Collider2D>().enabled = true;
	    });
	}
}
