/*
 * Builds one UIHelpChapter per serialized Chapter under chapterContainer the first time it
 * initializes, and shows one chapter on request. ShowHelp hides all chapters and opens the one
 * whose identifier matches, ignoring case. It then flags the scrollbar to be set to 1 on the next
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIScreenHelp : UIScreen
{
    [Serializable]
    public class Chapter
    {
        public string Identifier
        {
            get
            {
                return identifier;
            }
        }

        public int SubChapterCount
        {
            get
            {
                return subChapterCount;
            }
        }

        [SerializeField]
        private string identifier;

        [SerializeField]
        private int subChapterCount;

        public override string ToString()
        {
            return Identifier + " -> " + SubChapterCount;
        }
    }

    [SerializeField]
    private Chapter[] chapters;

    [SerializeField]
    private RectTransform chapterContainer;

    public Scrollbar Scrollbar;

    private bool resetScrollbar;

    private GameObject currentChapter;

    readonly List<UIHelpChapter> chapterInstances = new List<UIHelpChapter>();

    public void ShowHelp(string helpItem)
    {
        helpItem = helpItem.ToLower();

        this.chapterInstances.ForEach(c => c.gameObject.SetActive(false));
        // helpItem must match a chapter identifier; with no match, item is null.
        UIHelpChapter item = this.chapterInstances.Where(c => c.Chapter.Identifier.ToLower().Equals(helpItem)).FirstOrDefault();
        item.Open();
        this.resetScrollbar = true;
    }

    public void Update()
    {
        if (this.resetScrollbar)
        {
            // The reset waits until the next Update after the chapter has been opened.
            this.Scrollbar.value = 1f;
            this.resetScrollbar = false;
        }
    }

    protected override void InitializeCustom()
    {
        Button button = this.GetComponentInDescendantsByName<Button>("btn_Close");
        // Removing all listeners first keeps repeated initialization from stacking HideHelp
        // handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(MenuController.Instance.HideHelp);

        if (this.chapterContainer == null)
        {
            throw new ArgumentNullException("chapterContainer");
        }

        // Chapter instances are only created once, so later initializations reuse them.
        if (this.chapterInstances.Count == 0)
        {
            UIHelpChapter instance;
            for (int i = 0; i < this.chapters.Length; i++)
            {
                instance = UIHelpChapter.Create(this.chapters[i]);
                instance.transform.SetParent(this.chapterContainer, false);
                instance.transform.localScale = Vector3.one;
                this.chapterInstances.Add(instance);
            }
        }
    }
    public void TriggerListToOpen()
    {

    }
}
