/*
 * Moves this object's children through a fixed set of slots. Each child index is tweened to the
 * position and scale of the matching PosList entry. Pressing D, or running the Next context
 * command, shifts every child one slot along.
 */
using UnityEngine;
using DG.Tweening;

public class UIRotate : MonoBehaviour {
    private int halfSize;
    GameObject[] gameObjects;
    public Transform[] PosList;
    private int r = 300;
    private int angle;
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            OnNext();
        }
    }
    void Start () {
        int count = transform.childCount;
        // With five children, halfSize is 2 and angle is 72. PosList needs at least as many
        // entries as there are children.
        halfSize = (count - 1) / 2;
        angle = 360 / count;
        gameObjects = new GameObject[count];
        for (int i = 0; i < count; ++i)
        {
            gameObjects[i] = transform.GetChild(i).gameObject;
            SetPosition(i);
            SetDeepin(i);
        }
    }

    void SetPosition(int index)
    {
        gameObjects[index].transform.DOMove(PosList[index].position, 1f);
        gameObjects[index].transform.DOScale(PosList[index].localScale, 1f);
    }

    void SetDeepin(int index)
    {
    }
    [ContextMenu("Next")]
    public void OnNext()
    {
        int length = gameObjects.Length;
        // Swapping each slot with the last one moves the last child to the front and shifts the
        // rest back one place: [a,b,c] becomes [c,a,b].
        for (int i = 0; i < length; i++)
        {
            GameObject _temp = gameObjects[i];
            gameObjects[i] = gameObjects[length-1];
            gameObjects[length - 1] = _temp;
        }

        for (int i = 0; i < length; i++)
        {
            SetPosition(i);
            SetDeepin(i);
        }
    }
}
