using System;
using System.Collections;
using ParkingGame.CameraAnimation;
using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// The follow HUD: a bar showing Progress (1 closest, 0 farthest) in coloured zones, a marker over
/// the followed car and a countdown. The bar's zone gives the distance bracket, zone 0 (the low,
/// far end) TooFar and the last zone TooClose; WarningDistanceChanged tells when it changes.
/// </summary>
public class FollowIndicator : MonoBehaviour
{
    public enum DistanceBracket
    {
        TooClose,
        JustRight,
        TooFar
    }

    /// <summary>
    /// A bar whose fill sprite shows a value from 0 to 1 in the colour of the zone the value is in.
    /// </summary>
    [Serializable]
    public class ZoneBar
    {
        /// <summary>
        /// A zone runs from the previous zone's changeValue up to its own.
        /// </summary>
        [Serializable]
        public class ColorZone
        {
            public float changeValue;
            public Color color;
        }

        public ColorZone[] colorZones =
        {
            new ColorZone { changeValue = 0.2f, color = Color.red },
            new ColorZone { changeValue = 0.8f, color = Color.green },
            new ColorZone { changeValue = 1, color = Color.red }
        };
        public exSprite fill;
        public float fullWidth = 1;
        public int zone;

        float value;

        /// <summary>
        /// Puts the value in its zone again after the zones' change values were set.
        /// </summary>
        public void InitColorZones()
        {
            SetValue(value);
        }

        public void SetValue(float newValue)
        {
            value = newValue;
            zone = Array.FindIndex(colorZones, colorZone => value < colorZone.changeValue);
            if (zone < 0)
            {
                zone = colorZones.Length - 1;
            }
            fill.width = fullWidth * Mathf.Clamp01(value);
            fill.color = colorZones[zone].color;
        }
    }

    public static FollowIndicator Instance { get; private set; }

    public event Action<DistanceBracket> WarningDistanceChanged;
    public event Action DistanceTimePassed;
    /// <summary>
    /// Raised when the followed car has been out of sight too long; nothing in the game starts that
    /// timer.
    /// </summary>
    public event Action VisibilityTimePassed;

    public ZoneBar barProgress = new ZoneBar();
    public TranslatePosition carIndicator;
    public exSpriteFont distanceTimer;
    public DistanceBracket distance = DistanceBracket.JustRight;

    public bool IsEnabled { get; private set; }

    float progress;

    public float Progress
    {
        get { return progress; }
        set
        {
            progress = value;
            barProgress.SetValue(value);
            DistanceBracket bracket = barProgress.zone == 0 ? DistanceBracket.TooFar :
                barProgress.zone == barProgress.colorZones.Length - 1 ? DistanceBracket.TooClose : DistanceBracket.JustRight;
            if (bracket != distance)
            {
                distance = bracket;
                if (WarningDistanceChanged != null)
                {
                    WarningDistanceChanged(bracket);
                }
            }
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GameManager.Instance.GameRestart += HandleGameEnded;
        GameManager.Instance.GameFinished += HandleGameEnded;
    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameRestart -= HandleGameEnded;
            GameManager.Instance.GameFinished -= HandleGameEnded;
        }
    }

    /// <summary>
    /// Readies the next attempt: not enabled, the bracket back to JustRight, no countdown.
    /// </summary>
    void HandleGameEnded()
    {
        IsEnabled = false;
        distance = DistanceBracket.JustRight;
        HideDistanceTimer();
    }

    public void ShowIndicator()
    {
        IsEnabled = true;
        barProgress.fill.gameObject.SetActive(true);
        carIndicator.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows a countdown from that many seconds; DistanceTimePassed is raised when it runs out.
    /// </summary>
    public void ShowDistanceTimer(float seconds)
    {
        StopCoroutine("CountDown");
        distanceTimer.gameObject.SetActive(true);
        StartCoroutine("CountDown", seconds);
    }

    public void HideDistanceTimer()
    {
        StopCoroutine("CountDown");
        distanceTimer.gameObject.SetActive(false);
    }

    IEnumerator CountDown(float seconds)
    {
        for (float left = seconds; left > 0; left -= Time.deltaTime)
        {
            distanceTimer.text = Mathf.CeilToInt(left).ToString();
            yield return null;
        }
        distanceTimer.gameObject.SetActive(false);
        if (DistanceTimePassed != null)
        {
            DistanceTimePassed();
        }
    }
}
