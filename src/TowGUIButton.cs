/// <summary>
/// The HUD button that hooks up or releases a tow object: shown for one object at a time, a tap
/// runs that object's action.
/// </summary>
public class TowGUIButton : Button
{
    public static TowGUIButton Instance { get; private set; }

    TowObject shownObject;

    void Awake()
    {
        Instance = this;
    }

    protected override void Start()
    {
        base.Start();
        if (shownObject == null)
        {
            gameObject.SetActive(false);
        }
    }

    public void ShowButton(TowObject towObject)
    {
        shownObject = towObject;
        gameObject.SetActive(true);
    }

    public void HideButton(TowObject towObject)
    {
        if (shownObject == towObject)
        {
            shownObject = null;
            gameObject.SetActive(false);
        }
    }

    public override void HandleColliderTouchUp(ObserverTouch touch)
    {
        base.HandleColliderTouchUp(touch);
        if (shownObject != null)
        {
            shownObject.DoAction();
        }
    }
}
