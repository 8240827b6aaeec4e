/*
 * Drives a clicker screen for a resource-producing building. When the screen opens, it binds to
 * the ResourceClicker for the building's produced currency and fills the list with upgrade items.
 * Pointer clicks that land on a "clicksurface" object are passed to Clicker.PerformClick. Each
 * click, and every 0.75 s of passive production, shows a floating click item, either reused from a
 * static name-keyed pool or newly instantiated. Clicker events drive the progress fillbar and
 * sparkle bursts, and resource changes toggle an "upgrade affordable" indicator. Clicker is only
 * assigned in Open, and the subscriptions made there are undone in Close and TriggerClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScreenClicker : UIScreenList
{
    public RectTransform GeneratedClicksContainer;

    public Animator OverlayAnimator;

    public RectTransform ClickItemPrefab;

    public BuildingTypes AttachedBuildingType;

    public bool GeneratePoints;

    protected List<RectTransform> clickItems = new List<RectTransform>();

    /// <summary>
    /// Anchored positions inside GeneratedClicksContainer where click items may appear. They are
    /// loaded from a text resource, or recorded from real clicks when GeneratePoints is set.
    /// </summary>
    private List<Vector2> GenerationPoints = new List<Vector2>();

    /// <summary>
    /// Fixed start and end positions handed to UISparcles for every sparkle burst that follows a
    /// fill.
    /// </summary>
    public static readonly Vector2 SparcleItemSource = new Vector2(167f, 497.9f);

    public static readonly Vector2 SparcleItemDestination = new Vector2(-307f, 598.2f);

    /// <summary>
    /// Cache shared by every instance of this screen, keyed by resource path.
    /// </summary>
    private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public ResourceClicker Clicker { get; private set; }

    public bool IsClickingEnabled
    {
        get
        {
            return Clicker.IsClickingEnabled;
        }
    }

    // Valor usado para comunicar à Lista que ela já pode abrir, devido à esta (Lista) possuir uma animação.
    public bool ShallListBeOpened { get; set; }

    public bool HasStartedClicking { get; protected set; }

    /// <summary>
    /// Countdown to the next passive click item. It only runs down while the clicker has positive
    /// PointsPerSecond.
    /// </summary>
    public float ClickTime { get; protected set; }

    public int ClickCounter { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
    }

    private void Update()
    {
        if (Clicker.PointsPerSecond > 0)
        {
            ClickTime -= Time.deltaTime;
            if(ClickTime <= 0)
            {
                // Adding 0.75 instead of resetting keeps any overshoot. For example, ClickTime 0.1
                // minus a 0.3 frame gives -0.2, which becomes 0.55, so the average stays one item
                // per 0.75 s, at most one per frame.
                ClickTime += 0.75f;

                GenerateClickItem(PickRandomGenerationPoint());
            }
        }

        // A deferred open request: it is only honoured once clicking is enabled and no content
        // open/close animation is running, and then it is cleared.
        if (ShallListBeOpened && IsClickingEnabled)
        {
            if (Content != null && !UIScreenContent.IsInOpenCloseAnimation)
            {
                OpenList();
                ShallListBeOpened = false;
            }
        }
    }

    protected override void InitializeCustom()
    {
        base.InitializeCustom();

        IsInitialized = true;
    }

    /// <summary>
    /// Subscribed to Clicker.OnFilled, and the times argument is not read. The burst is 1 while
    /// skipping; otherwise it is 5 minus the fill speed (capped at 1), rounded. A PPC fill adds 1
    /// more, because the int Random.Range(1, 2) excludes 2. Example: speed 0.3 gives Round(4.7) =
    /// 5, plus 1 for a PPC fill = 6.
    /// </summary>
    private void Sparcle(int times)
    {
        int sparcleCount = (Clicker.IsSkipping ? 1 : (int)Mathf.Round(5f - (Mathf.Min(1, Clicker.NormalizedFillSpeed)))) + (Clicker.FilledByPPC ? UnityEngine.Random.Range(1, 2) : 0);

        UISparcles.Instance.InstantSparcleClamped(sparcleCount, null, SparcleItemSource, SparcleItemDestination, SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType).ProducedCurrency, Clicker.FilledByPPC, 60f, 15f);
    }

    public override void TriggerOpen()
    {
        base.TriggerOpen();

        Content.TriggerOpen();
        // The second argument is true for every produced currency except Gold.
        Statusbar.Activate(true, SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType).ProducedCurrency != GameCurrencies.Gold, true);
    }

    public override void TriggerClose()
    {
        base.TriggerClose();

        // Clicking is disabled before the content closes. The PlayerInputEvent handler added in
        // Open is removed at the end.
        Clicker.SetClickingEnabled(false);

        Content.TriggerClose();
        Statusbar.Deactivate();

        Content.Parent = null;

        PlayerInputEvent.Click -= PerformClick;
    }

    protected override void Open()
    {
        base.Open();

        // Clears items left from a previous open, so the loop below builds exactly one item per
        // ListItemsCommand entry.
        Clear();
        // Subscribed even when the screen is not active; it is removed in Close.
        GameResources.OnValueChanged += OnResourcesChanged;

        if (IsActive)
        {
            PlayerInputEvent.Click += PerformClick;

            IsListActive = false;

            // In recording mode the list starts empty so that it fills with this session's clicks.
            // Otherwise points are loaded from resources.
            if (!GeneratePoints)
            {
                LoadGenerationPoints();
            }
            else
            {
                GenerationPoints.Clear();
            }

            Building building = SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType);
            for (int i = 0; i < ListItemsCommand.Length; i++)
            {
                Add(i);
                UIListItemBig item = (UIListItemBig)GetItem(i);
                // A null item is skipped, leaving that slot without Parent or Setup.
                if (item != null)
                {
                    item.Parent = this;
                    item.Setup(ListItemsCommand[i], building);
                }
            }
            RepositionItems();
            SetTriggers();

            // From here on Clicker is set. The OnValueChanged and OnFilled handlers added below
            // are removed in Close.
            Clicker = ClickerController.Instance.GetResourceClicker(building.ProducedCurrency);
            Clicker.OnValueChanged += SetFillbarValue;
            Clicker.OnFilled += Sparcle;
            Clicker.SetClickingEnabled(true);

            Statusbar.Setup(this, building.ProducedCurrency);

            // Updates the clicking reward value when updated and refreshes it manually.
            building.BuildingData.OnValueChanged += SetRewardValue;
            SetRewardValue(building.BuildingData);

            Content.Parent = this;
            Content.gameObject.SetActive(true);

            UISparcles.Instance.Progress = Content.GetComponent<UIScreenContentProgress>();

            // These two manual calls bring the fillbar and the affordable indicator up to date
            // now, instead of waiting for the next change event.
            SetFillbarValue(Clicker.NormalizedPointsCurrent);
            OnResourcesChanged(GameResources.Get(building.RequiredCurrency), building.RequiredCurrency);
        }
    }

    public override void Close()
    {
        base.Close();

        GameResources.OnValueChanged -= OnResourcesChanged;

        if (Clicker != null)
        {
            Clicker.OnValueChanged -= SetFillbarValue;

            // Removes every OnFilled subscriber, not only Sparcle. GetInvocationList returns an
            // array, so removing handlers inside the loop does not disturb the iteration.
            foreach (Delegate d in Clicker.OnFilled.GetInvocationList())
            {
                Clicker.OnFilled -= (ResourceClicker.FillEvent)d;
            }
        }

        Building building = SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType);
        building.BuildingData.OnValueChanged -= SetRewardValue;
    }

    public virtual void PerformClick(Vector3 position)
    {
        // Realiza a checagem de clique através de um ponteiro universal.
        if (IsClickingEnabled && !IsListActive && EventsExtension.IsPointerOverAnUserInterfaceInstance(EventSystem.current))
        {
            // Pega o ultimo objeto que recebeu o clique, que por padrão é o elemento da frente.
            if (EventsExtension.RaycastResults[0].gameObject.tag == "clicksurface")
            {
                Click();
            }
        }
    }

    /// <summary>
    /// Plays a sound selected by Identifier, picks where the click item appears, advances the
    /// clicker and rumbles the overlay.
    /// </summary>
    private void Click()
    {
        AudioController.Instance.PlayAudioClip("productionClick" + Identifier.ToString());

        HasStartedClicking = true;

        Vector2 clickPosition;

        if (GeneratePoints)
        {
            // The viewport point is shifted so that the screen centre becomes 0, then scaled by
            // the container size. For example, viewport (0.75, 0.5) in an 800×600 container gives
            // (200, 0).
            clickPosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            clickPosition.x -= 0.5f;
            clickPosition.y -= 0.5f;
            clickPosition.x *= GeneratedClicksContainer.rect.width;
            clickPosition.y *= GeneratedClicksContainer.rect.height;
        }
        else
        {
            // Outside recording mode the real pointer position is ignored. With no points loaded,
            // this returns Vector2.zero.
            clickPosition = PickRandomGenerationPoint();
        }

        if (Clicker != null)
        {
            Clicker.PerformClick();
        }

        if (OverlayAnimator != null)
        {
            OverlayAnimator.Play("Rumble");
        }

        GenerateClickItem(clickPosition);
    }

    public void EnableClicking()
    {
    }

    private void GenerateClickItem(Vector2 position)
    {
        if (ClickItemPrefab == null)
        {
            return;
        }

        if (GeneratedClicksContainer == null)
        {
            return;
        }

        // The pool is looked up by prefab name. New instances get that same name, so returned
        // items land in the same pool bucket.
        ClickItem inactive = ClickItemsContainer.Get(ClickItemPrefab.name);

        if (inactive == null)
        {
            RectTransform newClickItem = Instantiate(ClickItemPrefab);
            newClickItem.name = ClickItemPrefab.name;
            newClickItem.SetParent(GeneratedClicksContainer);
            newClickItem.anchoredPosition = position;
            // The int Random.Range gives a whole-degree tilt from -25 to 24.
            newClickItem.Rotate(new Vector3(0f, 0f, UnityEngine.Random.Range(-25, 25)));

            // Only freshly instantiated items record a point; reused pooled items do not. Once
            // more than 32 points exist, every further new item rewrites the whole file.
            if (GeneratePoints)
            {
                GenerationPoints.Add(new Vector2(position.x, position.y));
                if (GenerationPoints.Count > 32)
                {
                    SaveGenerationPoints();
                }
            }

            newClickItem.GetComponent<ClickItem>().Parent = this;
        }
        else
        {
            RectTransform itemTransform = inactive.transform as RectTransform;

            itemTransform.anchoredPosition = position;
            itemTransform.Rotate(new Vector3(0f, 0f, UnityEngine.Random.Range(-25, 25)));

            inactive.gameObject.SetActive(true);
            // A reused item is moved and reactivated, and its "Play" animation restarts.
            inactive.GetComponent<Animator>().Play("Play");
        }
    }

    /// <summary>
    /// Puts the item back in the shared pool rather than destroying it, so GenerateClickItem can
    /// hand it out again.
    /// </summary>
    public void DestroyClickItem(ClickItem clickItem)
    {
        if (clickItem == null)
        {
            return;
        }

        ClickItemsContainer.Add(clickItem);
    }

    /// <summary>
    /// Static pool shared by all clicker screens, keyed by GameObject name. Each Add restarts a 30
    /// s idle timer. Tick only advances that timer when called with frame time; once 30 s pass with
    /// no Add, it destroys every pooled object and empties the pool.
    /// </summary>
    public static class ClickItemsContainer
    {
        static float timer = 0f;

        const float timerMaximum = 30f;
        
        static readonly Dictionary<string, List<ClickItem>> items = new Dictionary<string, List<ClickItem>>();

        public static void Tick(float deltaTime)
        {
            timer += deltaTime;

            if (timer >= timerMaximum)
            {
                foreach (List<ClickItem> list in items.Values)
                {
                    list.ForEach(item => GameObject.Destroy(item.gameObject));
                    list.Clear();
                }

                items.Clear();

                timer = 0f;
            }
        }

        public static void Add(ClickItem item)
        {
            if (!items.ContainsKey(item.name))
            {
                items[item.name] = new List<ClickItem>(64);
            }

            items[item.name].Add(item);

            timer = 0f;
        }

        public static ClickItem Get(string name)
        {
            if (!items.ContainsKey(name))
            {
                return null;
            }

            if (items[name].Count == 0)
            {
                return null;
            }

            // Takes the earliest-added item. Remove then deletes its first occurrence from the
            // front of the list.
            ClickItem item = items[name].First();
            items[name].Remove(item);
            return item;
        }
    }

    protected void SetFillbarValue(double value)
    {
        if (Content != null)
        {
            // While skipping, the bar is shown full regardless of the value passed in.
            value = Clicker.IsSkipping ? 1 : value;

            ((UIScreenContentProgress)this.Content).Fillbar.FastForward(Clicker.IsSkipping);
            ((UIScreenContentProgress)this.Content).SetFillbarValue((float)value, System.Math.Round(Clicker.PointsCurrent), System.Math.Round(Clicker.PointsPerFillbar));
        }
    }

    protected void SetRewardValue(Data data)
    {
        // Only data that supports ClickerReward changes the reward text. Content is tested with
        // Unity's object-to-bool conversion.
        if (Content && data.IsSupportedType(Data.UpgradeTypes.ClickerReward))
        {
            ((UIScreenContentProgress)this.Content).SetRewardText(Values.Upgrade(ValueMediators.Player, data, Data.UpgradeTypes.ClickerReward, Clicker.ProducedCurrency));
        }
    }

    /// <summary>
    /// Returns Vector2.zero when no points are stored, so click items then appear at the
    /// container's anchor.
    /// </summary>
    private Vector2 PickRandomGenerationPoint()
    {
        Vector2 randomPoint = Vector2.zero;

        if (GenerationPoints.Count > 0)
        {
            randomPoint = GenerationPoints[UnityEngine.Random.Range(0, GenerationPoints.Count)];
        }

        return randomPoint;
    }

    private void LoadGenerationPoints()
    {
        // Loads only when the list is empty, so points loaded once stay for later opens of this
        // instance.
        if (GenerationPoints.Count == 0)
        {
            string path = "PointDensityClouds/Points_" + SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType).ProducedCurrency;
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                // A missing point file for the currency throws instead of leaving the list empty.
                throw new Exception("Unable to load points! " + path);
            }

            string[] points = asset.text.Split('\n');
            foreach (string line in points)
            {
                // Each line has the form "x|y". The empty string left after a trailing newline is
                // skipped.
                if (line != string.Empty)
                {
                    string[] coordinates = line.Split('|');
                    GenerationPoints.Add(new Vector2(float.Parse(coordinates[0]), float.Parse(coordinates[1])));
                }
            }
        }
    }

    private void SaveGenerationPoints()
    {
        // A relative filename, so the file is written to the process working directory. The lines
        // use the same x|y format that LoadGenerationPoints parses.
        string filename = "Points_" + SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType).ProducedCurrency + ".txt";
        if (System.IO.File.Exists(filename))
        {
            System.IO.File.Delete(filename);
        }

        System.IO.StreamWriter writer = System.IO.File.CreateText(filename);
        foreach (Vector2 point in GenerationPoints)
        {
            writer.WriteLine(string.Format("{0}|{1}", point.x, point.y));
        }

        writer.Close();

        Debug.Log("Saved " + GenerationPoints.Count + " points to " + filename);
    }

    // List methods below.
    public void ListOpenOrClose()
    {
        if (IsListActive)
        {
            CloseList();
        }
        else
        {
            OpenList();
        }
    }

    protected void OpenList()
    {
        // Ignored during a list animation. Opening disables clicking until CloseList re-enables
        // it.
        if (!IsListActive && !IsInListAnimation)
        {
            Content.GetComponent<Animator>().Play("MoveIn");
            IsListActive = true;

            Clicker.SetClickingEnabled(false);
        }
    }

    private void CloseList()
    {
        if (IsListActive && !IsInListAnimation)
        {
            Content.gameObject.GetComponent<Animator>().Play("MoveOut");
            IsListActive = false;

            // Closing also clears any sparkles still in flight.
            UISparcles.Instance.Clear();
            Clicker.SetClickingEnabled(true);
        }
    }

    private void OnResourcesChanged(double value, GameCurrencies currency)
    {
        // Only changes to the building's required currency affect the indicator.
        if (currency != SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType).RequiredCurrency)
        {
            return;
        }

        Building building = SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType);
        DataClicker data = building.BuildingData as DataClicker;

        bool anyAffordable = false;

        // An UpgradeTimesCount of zero or less still prices a single upgrade.
        int times = Mathf.Max(1, UIScreen.UpgradeTimesCount);

        foreach (Data.UpgradeTypes type in ListItemsCommand)
        {
            // anyAffordable goes on as soon as any one upgrade is affordable, and then drives the list
            // sparkle and star indicator.
            anyAffordable |= Values.ResourcePrice(ValueMediators.Player, data, type, times, building.ProducedCurrency) <= value;

            if (anyAffordable)
                break;
        }

        // Both indicator objects are looked up by name on every call.
        ParticleEffect listSparcle = this.GetComponentInDescendantsByName<ParticleEffect>("panel_ListSparcle");
        listSparcle.SetEmitEnabled(anyAffordable);

        Image star = this.GetComponentInDescendantsByName<Image>("img_Star");
        star.gameObject.SetActive(anyAffordable);
    }

    /// <summary>
    /// Caches each Resources.Load result by path, null included, so a missing sprite is not looked
    /// up again.
    /// </summary>
    private static Sprite GetSprite(string path)
    {
        if (!sprites.ContainsKey(path))
        {
            sprites[path] = Resources.Load<Sprite>(path);
        }

        return sprites[path];
    }
}
