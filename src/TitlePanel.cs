/*
 * Title screen that fades the black panel out over 0.5 s on load. On any key, it fades the panel
 * back in and then loads scene index 1.
 */
using UnityEngine;
using System.Collections;

public class TitlePanel : MonoBehaviour {
    public CanvasGroup fadePanel;
    private bool isStarted;

    //协程：转换画面时的亮度 1 -> 0
    private IEnumerator Start() {
        fadePanel.gameObject.SetActive(true);
        // Stops any running tween on the panel, so two fades cannot compete over alpha.
        Go.killAllTweensWithTarget(fadePanel);
        fadePanel.alpha = 1;    //一开始就要全黑
        GoTween tween = Go.to(fadePanel, 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        yield return StartCoroutine(tween.waitForCompletion());
        fadePanel.gameObject.SetActive(false);
    }

    //click任意键开始
    void Update() {
        // Keys are ignored for the first second, during the fade-in, and isStarted makes sure Play
        // starts only once.
        if (!isStarted && Time.timeSinceLevelLoad > 1f && Input.anyKeyDown) {
            isStarted = true;
            StartCoroutine(Play());
        }
    }

    //协程：遮罩渐变 + 场景切换
    IEnumerator Play() {
        fadePanel.gameObject.SetActive(true);
        Go.killAllTweensWithTarget(fadePanel);
        GoTween tween = Go.to(fadePanel, 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        yield return StartCoroutine(tween.waitForCompletion());
        Application.LoadLevel(1);
    }
}
