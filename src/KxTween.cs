using System.Collections.Generic;
using UnityEngine;

// The maker's small tween library. A tween moves one value of a GameObject (local position, local
// scale, a sprite's or a label's colour) to a target over a time, frame by frame from Time.deltaTime,
// after an optional delay, with an ease; Then runs when it ends, Stop ends it without Then. A tween
// whose GameObject is destroyed is dropped. Tweens on the same value are not replaced: the caller
// stops the old one.
namespace KxTween
{
    public delegate void Callback();

    /// <summary>
    /// Maps the elapsed fraction of a tween (0..1) to the fraction of the way travelled.
    /// </summary>
    public delegate float Easing(float t);

    public abstract class Tween
    {
        public GameObject TheGameObject;
        public float Duration;
        public float DelayTime = 0f;
        public float Elapsed = 0f;
        public Easing Ease = Linear.EaseNone;
        public Callback OnComplete;
        public bool IsStarted = false;
        public bool IsFinished = false;

        public Tween Then(Callback onComplete)
        {
            OnComplete += onComplete;
            return this;
        }

        public Tween Delay(float seconds)
        {
            DelayTime = seconds;
            return this;
        }

        public void Stop()
        {
            IsFinished = true;
        }

        /// <summary>
        /// Reads the start value, when the tween starts after its delay.
        /// </summary>
        protected abstract void Begin();

        /// <summary>
        /// Sets the value at fraction k of the way (k from the ease).
        /// </summary>
        protected abstract void Apply(float k);

        protected void Register(GameObject go, float duration)
        {
            TheGameObject = go;
            Duration = duration;
            TweenRunner.Get().ListTweens.Add(this);
        }

        /// <summary>
        /// Moves the tween on by deltaTime. Returns true once it is over.
        /// </summary>
        public bool Advance(float deltaTime)
        {
            if (IsFinished || TheGameObject == null)
            {
                IsFinished = true;
                return true;
            }
            if (DelayTime > 0f)
            {
                DelayTime -= deltaTime;
                if (DelayTime > 0f)
                {
                    return false;
                }
                deltaTime = -DelayTime;
                DelayTime = 0f;
            }
            if (!IsStarted)
            {
                IsStarted = true;
                Begin();
            }
            Elapsed += deltaTime;
            float t = (Duration <= 0f) ? 1f : Mathf.Clamp01(Elapsed / Duration);
            Apply(t >= 1f ? 1f : Ease(t));
            if (t >= 1f)
            {
                IsFinished = true;
                if (OnComplete != null)
                {
                    OnComplete();
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Local position.
    /// </summary>
    public class TweenXYZ : Tween
    {
        public Vector3 From;
        public Vector3 To;

        public static TweenXYZ Add(GameObject go, float duration, Vector3 to)
        {
            TweenXYZ tween = new TweenXYZ();
            tween.To = to;
            tween.Register(go, duration);
            return tween;
        }

        protected override void Begin()
        {
            From = TheGameObject.transform.localPosition;
        }

        protected override void Apply(float k)
        {
            TheGameObject.transform.localPosition = (k >= 1f) ? To : From + (To - From) * k;
        }
    }

    /// <summary>
    /// Local scale.
    /// </summary>
    public class TweenSXYZ : Tween
    {
        public Vector3 From;
        public Vector3 To;

        public static TweenSXYZ Add(GameObject go, float duration, Vector3 to)
        {
            TweenSXYZ tween = new TweenSXYZ();
            tween.To = to;
            tween.Register(go, duration);
            return tween;
        }

        protected override void Begin()
        {
            From = TheGameObject.transform.localScale;
        }

        protected override void Apply(float k)
        {
            TheGameObject.transform.localScale = (k >= 1f) ? To : From + (To - From) * k;
        }
    }

    /// <summary>
    /// Colour and alpha of the GameObject's tk2dBaseSprite.
    /// </summary>
    public class TweenTKSpriteCA : Tween
    {
        public tk2dBaseSprite Sprite;
        public Color From;
        public Color To;

        public static TweenTKSpriteCA Add(GameObject go, float duration, Color to)
        {
            TweenTKSpriteCA tween = new TweenTKSpriteCA();
            tween.To = to;
            tween.Register(go, duration);
            return tween;
        }

        protected override void Begin()
        {
            Sprite = TheGameObject.GetComponent<tk2dBaseSprite>();
            if (Sprite != null)
            {
                From = Sprite.color;
            }
        }

        protected override void Apply(float k)
        {
            if (Sprite != null)
            {
                Sprite.color = (k >= 1f) ? To : Color.Lerp(From, To, k);
            }
        }
    }

    /// <summary>
    /// Colour and alpha of the GameObject's tk2dTextMesh.
    /// </summary>
    public class TweenTKTextCA : Tween
    {
        public tk2dTextMesh Label;
        public Color From;
        public Color To;

        public static TweenTKTextCA Add(GameObject go, float duration, Color to)
        {
            TweenTKTextCA tween = new TweenTKTextCA();
            tween.To = to;
            tween.Register(go, duration);
            return tween;
        }

        protected override void Begin()
        {
            Label = TheGameObject.GetComponent<tk2dTextMesh>();
            if (Label != null)
            {
                From = Label.color;
            }
        }

        protected override void Apply(float k)
        {
            if (Label != null)
            {
                Label.colorCommit = (k >= 1f) ? To : Color.Lerp(From, To, k);
            }
        }
    }

    public static class Linear
    {
        public static float EaseNone(float t)
        {
            return t;
        }
    }

    public static class Sine
    {
        public static float EaseOut(float t)
        {
            return Mathf.Sin(t * Mathf.PI * 0.5f);
        }

        public static Tween EaseOutSine(this Tween tween)
        {
            tween.Ease = EaseOut;
            return tween;
        }
    }

    public static class Expo
    {
        public static float EaseIn(float t)
        {
            return (t <= 0f) ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
        }

        public static Tween EaseInExpo(this Tween tween)
        {
            tween.Ease = EaseIn;
            return tween;
        }
    }

    /// <summary>
    /// Runs the tweens each frame, from a hidden GameObject made on first use and kept across
    /// scenes. Tweens added during a frame start on the next one.
    /// </summary>
    public class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance = null;

        public List<Tween> ListTweens = new List<Tween>();

        public static TweenRunner Get()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("KxTweenRunner");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            return instance;
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            int count = ListTweens.Count;
            for (int i = 0; i < count; i++)
            {
                ListTweens[i].Advance(deltaTime);
            }
            ListTweens.RemoveAll(IsOver);
        }

        private static bool IsOver(Tween tween)
        {
            return tween.IsFinished;
        }
    }
}
