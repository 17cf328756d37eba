// Stand-in for DOTween (outside library, not served by any registry): plain stand-in. Tweens really change
// their targets over time, advanced once a frame by the engine stand-in's frame hook.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	public delegate void TweenCallback();

	public enum Ease { Linear, InQuad, OutQuad, InCubic, InQuint, OutQuint, OutSine, InExpo, OutExpo, InCirc, OutCirc, OutBack }
	public enum LoopType { Yoyo = 1 }
	public enum PathType { CatmullRom }
	public enum PathMode { Ignore, Sidescroller2D }
	public enum RotateMode { FastBeyond360 }
	public enum UpdateType { Normal }
	public enum LogBehaviour { ErrorsOnly }

	public interface IDOTweenInit { }

	public class Tween
	{
		internal object id, target;
		internal float duration, elapsed;
		internal int loops = 1, done;
		internal bool yoyo, unscaled, started, killed;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;
		internal Func<Action<float>> setup;
		Action<float> apply;

		internal Tween() { }

		void Start()
		{
			started = true;
			apply = setup();
			if(onStart != null)
				onStart();
		}

		/// <summary>Eased position of the current loop; backward on odd yoyo loops.</summary>
		void Goto(float p)
		{
			if(yoyo && done % 2 == 1)
				p = 1 - p;
			apply(Eval(ease, p));
			if(onUpdate != null)
				onUpdate();
		}

		internal void Advance(float dt)
		{
			if(!started)
				Start();
			elapsed += dt;
			while(!killed && elapsed >= duration)
			{
				Goto(1);
				elapsed -= duration;
				done++;
				if(onStepComplete != null)
					onStepComplete();
				if(loops != -1 && done >= loops)
				{
					Finish();
					return;
				}
				if(duration <= 0)
					return;
			}
			if(!killed)
				Goto(elapsed / duration);
		}

		void Finish()
		{
			killed = true;
			if(onComplete != null)
				onComplete();
		}

		/// <summary>Jumps to the end of the last loop and calls OnComplete.</summary>
		internal void Complete()
		{
			if(killed)
				return;
			if(!started)
				Start();
			done = loops == -1 ? done : loops - 1;
			Goto(1);
			Finish();
		}

		static float Eval(Ease e, float t)
		{
			string n = e.ToString();
			if(e == Ease.Linear)
				return t;
			bool o = n.StartsWith("Out");
			if(o)
				t = 1 - t;
			float v;
			switch(n.Substring(o ? 3 : 2))
			{
				case "Quad": v = t * t; break;
				case "Cubic": v = t * t * t; break;
				case "Quint": v = t * t * t * t * t; break;
				case "Sine": v = 1 - (float)Math.Cos(t * Math.PI / 2); break;
				case "Expo": v = t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1)); break;
				case "Circ": v = 1 - (float)Math.Sqrt(1 - t * t); break;
				default: v = t * t * (2.70158f * t - 1.70158f); break;
			}
			return o ? 1 - v : v;
		}
	}

	public class Tweener : Tween
	{
		internal Tweener() { }
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();

		class Settings : IDOTweenInit { }

		static DOTween()
		{
			StandIn.Host.OnFrame += Update;
		}

		/// <summary>A tween that, once started, eases from the getter's value then to end.</summary>
		internal static Tweener Make(object target, float duration, Func<Action<float>> setup)
		{
			var t = new Tweener { target = target, duration = duration, setup = setup };
			tweens.Add(t);
			return t;
		}

		static void Update(float scaled, float unscaled)
		{
			foreach(var t in tweens.ToArray())
			{
				if(!t.killed && t.target is UnityEngine.Object o && o == null)
					t.killed = true;
				// As with DOTween's safe mode, a tween whose callback throws is logged and killed.
				try
				{
					if(!t.killed)
						t.Advance(t.unscaled ? unscaled : scaled);
				}
				catch(Exception e)
				{
					t.killed = true;
					Debug.LogError(e);
				}
			}
			tweens.RemoveAll(t => t.killed);
		}

		internal static float Lerp(float a, float b, float p) { return a + (b - a) * p; }

		internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }

		internal static Color Lerp(Color a, Color b, float p)
		{
			return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));
		}

		public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			return new Settings();
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make(null, duration, () => { var s = getter(); return p => setter(Lerp(s, endValue, p)); });
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Make(null, duration, () => { var s = getter(); return p => setter(Lerp(s, endValue, p)); });
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Make(null, duration, () => { var s = getter(); return p => setter((int)Math.Round(Lerp(s, endValue, p))); });
		}

		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return Make(null, duration, () =>
			{
				var s = getter().a;
				return p => { var c = getter(); c.a = Lerp(s, endValue, p); setter(c); };
			});
		}

		/// <summary>Kills the tweens with this id or target; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach(var t in tweens.ToArray())
				if(!t.killed && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)))
				{
					t.Kill(complete);
					n++;
				}
			return n;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if(complete)
				t.Complete();
			t.killed = true;
		}

		public static void Complete(this Tween t)
		{
			t.Complete();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.yoyo = loopType == LoopType.Yoyo;
			return t.SetLoops(loops);
		}

		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
		{
			return t.SetUpdate(isIndependentUpdate);
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		static Tweener Move(Transform target, float duration, Func<Vector3, float, Vector3> at)
		{
			return DOTween.Make(target, duration, () => { var s = target.position; return p => target.position = at(s, p); });
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Move(target, duration, (s, p) => DOTween.Lerp(s, endValue, p));
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Move(target, duration, (s, p) => { var v = target.position; v.x = DOTween.Lerp(s.x, endValue, p); return v; });
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Move(target, duration, (s, p) => { var v = target.position; v.y = DOTween.Lerp(s.y, endValue, p); return v; });
		}

		/// <summary>Shakes around the start in a fading wobble and ends where it began.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return Move(target, duration, (s, p) =>
			{
				float a = p * vibrato * Mathf.PI, f = strength * (fadeOut ? 1 - p : p < 1 ? 1 : 0);
				return s + new Vector3(Mathf.Sin(a), Mathf.Cos(a * 1.3f) * Mathf.Sin(a), 0) * f;
			});
		}

		/// <summary>Springs toward start + punch and back, ending at the start.</summary>
		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
		{
			return Move(target, duration, (s, p) => s + punch * (Mathf.Sin(p * Mathf.PI * (1 + vibrato * elasticity / 2)) * (1 - p)));
		}

		/// <summary>Follows a Catmull-Rom curve from the start through each waypoint.</summary>
		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode = PathMode.Ignore, int resolution = 10, Color? gizmoColor = null)
		{
			return Move(target, duration, (s, p) =>
			{
				var pts = new List<Vector3> { s, s };
				pts.AddRange(path);
				pts.Add(pts[pts.Count - 1]);
				int segs = pts.Count - 3, i = Math.Min((int)(p * segs), segs - 1);
				float u = p * segs - i;
				Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
				return (b * 2 + (c - a) * u + (a * 2 - b * 5 + c * 4 - d) * (u * u) + (b * 3 - a - c * 3 + d) * (u * u * u)) * 0.5f;
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make(target, duration, () => { var s = target.localScale; return p => target.localScale = DOTween.Lerp(s, endValue, p); });
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
		{
			return DOTween.Make(target, duration, () => { var s = target.localEulerAngles; return p => target.localEulerAngles = DOTween.Lerp(s, endValue, p); });
		}
	}

	public static class ShortcutExtensions43
	{
		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return DOTween.Make(target, duration, () => { var s = target.color; return p => target.color = DOTween.Lerp(s, endValue, p); });
		}
	}
}
