/*
 * One serializable step of a guide. Play is a coroutine that places or hides the character, shows
 * the mask and switches an animator bool on. It then optionally plays a sound after a delay, waits
 * the step's duration, switches the bool off and hides the mask.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

[System.Serializable]
public class GuideItem
{
    public float Duration;    //步骤持续时间
    public float DelayTime;  //对话延时
    public AudioClip AudioClip;   //提示音
    public Animator Animator;     //动画控制器
    public string AnimaState;   //动画控制名
    public GameObject MaskObj;  //遮罩
    public Transform Cat;  //小矮人
    public Transform CatPos;   //小矮人位置

    public IEnumerator Play()
    {
        if (Cat != null)
        {
            if (CatPos != null)
            {
                Cat.position = CatPos.position;
                Cat.gameObject.SetActive(true);
            }
            else
            {
                // With no target position, the character is hidden for this step.
                Cat.gameObject.SetActive(false);
            }
        }
        
        if (MaskObj != null)
        {
            MaskObj.SetActive(true);
        }
        if (Animator != null && !string.IsNullOrEmpty(AnimaState))
        {
            Animator.SetBool(AnimaState, true);
        }
        if (AudioClip != null)
        {
            // DelayTime applies only when a sound is set, so a step lasts DelayTime plus Duration
            // with audio and just Duration without it.
            yield return new WaitForSeconds(DelayTime);
            AudioManager.Instance.PlaySound(AudioClip);
        }
        yield return new WaitForSeconds(Duration);
        if (Animator != null)
        {
            Animator.SetBool(AnimaState, false);
        }
        if (MaskObj != null)
        {
            MaskObj.SetActive(false);
        }
    }
}
