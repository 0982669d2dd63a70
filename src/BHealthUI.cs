/*
 * Builds one heart icon per point of the player's maximum health and keeps the icons in step with
 * health changes. Start waits for the level to load and for a player to exist, then lays out the
 * hearts and draws current health. Only after that does it subscribe to the health event, and the
 * subscription is removed on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BHealthUI : MonoBehaviour
{
    public const int MaxHeartPerRow = 6;
    [SerializeField]
    private Image heartImage;
    [SerializeField]
    private Sprite fullHeartSprite;
    [SerializeField]
    private Sprite halfHeartSprite;
    [SerializeField]
    private Sprite emptyHeartSprite;

    private List<Image> heartImages;

    private void Awake()
    {
    }

    private IEnumerator Start()
    {
        while (!BLevelGenerator.LevelLoaded) yield return null;

        var player = FindObjectOfType<BPlayerAgent>();
        while (player == null)
        {
            player = FindObjectOfType<BPlayerAgent>();
            yield return null;
        }

        heartImages = new List<Image>();
        var copyThis = heartImage.gameObject;

        int prevRow = 0;
        int curRow = 0;
        int curColumn = 0;
        // Hearts fill rows of six, spaced 70 units apart. With MaxHealth 8, heart 7 gives thisRow
        // (7-1)/6 = 1, which starts row 1 at column 0, and heart 8 lands at row 1, column 1. The
        // first heart reuses the template already placed, and each clone is offset from the
        // template's position.
        for (int i = 1; i <= player.MaxHealth; i++)
        {
            int thisRow = (i - 1) / MaxHeartPerRow;
            if (thisRow > prevRow)
            {
                prevRow = thisRow;
                curRow++;
                curColumn = 0;
            }

            if (i == 1)
            {
                heartImages.Add(heartImage);
            }
            else
            {
                var newHeart = Instantiate(copyThis, transform);
                var rect = newHeart.GetComponent<RectTransform>();
                var current = rect.anchoredPosition;
                var shiftOver = Vector2.right * 70f * curColumn;
                var shiftDown = Vector2.down * 70f * curRow;
                rect.anchoredPosition = current + shiftOver + shiftDown;
                heartImages.Add(newHeart.GetComponent<Image>());
            }

            curColumn++;
        }

        onHealthChange(player.Health, player.MaxHealth);

        BPlayerAgent.HandlePlayerHealthChange += onHealthChange;
    }

    private void OnDestroy()
    {
        BPlayerAgent.HandlePlayerHealthChange -= onHealthChange;
    }

    private void refreshHearts()
    {

    }

    private void onHealthChange(int _health, int _max)
    {
        if (heartImages.Count == 0) return;
        // Each index i-1 is read from the list built in Start, so _max must not exceed the number
        // of hearts built.
        for (int i = 1; i <= _max; ++i)
        {
            heartImages[i - 1].sprite = i <= _health ? fullHeartSprite : emptyHeartSprite;
        }
    }

}
