/*
 * Bobs the object by tweening its local Y to value over two seconds, linearly, back and forth
 * forever.
 */
using UnityEngine;
using DG.Tweening;

public class TestFloatAnima : MonoBehaviour
{
	public float value = -8f;
	private void Start()
	{
        this.transform.DOLocalMoveY(value, 2).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo);
    }
	private void Update()
	{
	}
}
