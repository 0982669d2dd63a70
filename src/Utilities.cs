using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// General helpers. GetIndex, GetWeightedRandomItem and RandomElement are extension methods (called
/// both ways). Enum helpers work in declaration order, which is also value order for the game's enums.
/// They cover enum access, weighted and uniform random picks, array search, save-data
/// (de)serialization, coroutine and Spine helpers, and the wall-safe knockback tween.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// A coin flip.
    /// </summary>
    public static bool FiftyFifty
    {
        get { return Random.value < 0.5f; }
    }

    #region Enums
    /// <summary>
    /// Every value of the enum, in order (a fresh copy each call).
    /// </summary>
    public static IEnumerable<T> GetValues<T>() where T : struct, Enum
    {
        return (T[])EnumValues<T>.Values.Clone();
    }

    /// <summary>
    /// Position of the value among GetValues (-1 if it is not a named value).
    /// </summary>
    public static int GetIndex<T>(this T _value) where T : struct, Enum
    {
        return Array.IndexOf(EnumValues<T>.Values, _value);
    }

    /// <summary>
    /// The value named exactly _name (case-sensitive); throws ArgumentException for any other string,
    /// numbers included.
    /// </summary>
    public static T GetEnum<T>(string _name) where T : struct, Enum
    {
        if (_name == null)
        {
            throw new ArgumentNullException("_name");
        }
        if (!Enum.IsDefined(typeof(T), _name))
        {
            throw new ArgumentException(string.Format("'{0}' is not a {1}.", _name, typeof(T).Name), "_name");
        }
        return (T)Enum.Parse(typeof(T), _name);
    }

    /// <summary>
    /// The value at _index of GetValues (inverse of GetIndex); throws for an index out of range.
    /// </summary>
    public static T GetEnum<T>(int _index) where T : struct, Enum
    {
        T[] values = EnumValues<T>.Values;
        if (_index < 0 || _index >= values.Length)
        {
            throw new ArgumentOutOfRangeException("_index", _index, string.Format("{0} has {1} values.", typeof(T).Name, values.Length));
        }
        return values[_index];
    }

    private static class EnumValues<T> where T : struct, Enum
    {
        public static readonly T[] Values = (T[])Enum.GetValues(typeof(T));
    }
    #endregion

    #region Random
    /// <summary>
    /// A key picked with probability weight / sum of weights. Weights need not sum to 1; keys with a zero
    /// (or negative) weight are never picked. Throws when no key has a positive weight.
    /// </summary>
    public static T GetWeightedRandomItem<T>(this Dictionary<T, float> _weights)
    {
        if (_weights == null)
        {
            throw new ArgumentNullException("_weights");
        }

        float total = 0f;
        foreach (KeyValuePair<T, float> pair in _weights)
        {
            if (pair.Value > 0f)
            {
                total += pair.Value;
            }
        }

        if (total <= 0f)
        {
            throw new InvalidOperationException("GetWeightedRandomItem: no item has a positive weight.");
        }

        float roll = Random.value * total;
        float cumulative = 0f;
        T last = default(T);
        foreach (KeyValuePair<T, float> pair in _weights)
        {
            if (pair.Value <= 0f)
            {
                continue;
            }

            cumulative += pair.Value;
            last = pair.Key;
            if (roll < cumulative)
            {
                return pair.Key;
            }
        }

        // Only reached when the roll equals the total (Random.value can be 1).
        return last;
    }

    /// <summary>
    /// A uniformly random element; throws for an empty array.
    /// </summary>
    public static T RandomElement<T>(this T[] _array)
    {
        if (_array == null || _array.Length == 0)
        {
            throw new ArgumentException("RandomElement: the array is empty.", "_array");
        }
        return _array[Random.Range(0, _array.Length)];
    }
    #endregion

    #region Arrays
    public static bool Contains<T>(T[] _array, T _item)
    {
        return IndexOf(_array, _item) >= 0;
    }

    /// <summary>
    /// Index of the first element equal to _item, or -1.
    /// </summary>
    public static int IndexOf<T>(T[] _array, T _item)
    {
        if (_array == null)
        {
            return -1;
        }

        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < _array.Length; i++)
        {
            if (comparer.Equals(_array[i], _item))
            {
                return i;
            }
        }
        return -1;
    }
    #endregion

    #region Web
    /// <summary>
    /// Appends a random query parameter so no cache along the way answers with an old copy.
    /// </summary>
    public static string URLAntiCacheRandomizer(string _url)
    {
        string separator = _url.Contains("?") ? "&" : "?";
        return string.Format("{0}{1}nocache={2}", _url, separator, Random.Range(0, int.MaxValue));
    }
    #endregion

    #region Coroutines and animation
    /// <summary>
    /// Stops the coroutine on its owner if it is running, and clears the reference.
    /// </summary>
    public static void SafeStopCoroutine(MonoBehaviour _owner, ref Coroutine _routine)
    {
        if (_routine != null)
        {
            if (_owner != null)
            {
                _owner.StopCoroutine(_routine);
            }
            _routine = null;
        }
    }

    /// <summary>
    /// Length in seconds of the named animation of the skeleton (0 if the skeleton does not have it).
    /// </summary>
    public static float GetTimeForClip(SkeletonAnimation _anim, string _clipName)
    {
        Spine.Animation animation = _anim.skeleton.Data.FindAnimation(_clipName);
        return animation != null ? animation.Duration : 0f;
    }
    #endregion

    #region Save data
    public static byte[] ObjectToByteArray(object _obj, BinaryFormatter _formatter)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            _formatter.Serialize(stream, _obj);
            return stream.ToArray();
        }
    }

    public static T ByteArrayToObject<T>(byte[] _data, BinaryFormatter _formatter)
    {
        using (MemoryStream stream = new MemoryStream(_data))
        {
            return (T)_formatter.Deserialize(stream);
        }
    }
    #endregion

    #region Knockback
    /// <summary>
    /// Gap kept between the knocked-back body and a wall, and the amount the cast box is shrunk by on each
    /// side so surfaces it merely rests on do not block it.
    /// </summary>
    private const float knockbackSkin = 0.02f;

    private static readonly RaycastHit2D[] knockbackHits = new RaycastHit2D[16];

    /// <summary>
    /// Knocks the body back along _direction: it starts at _force units per second and slows down
    /// linearly to rest over _time seconds, so it travels _direction * _force * _time / 2 in all. The
    /// motion runs in fixed steps; before each step a box of _colliderSize is cast along x, then along y,
    /// against the solid environment (non-trigger colliders on non-actor layers that are not moving bodies), so
    /// the body stops at walls, floors and ceilings instead of passing into them. Horizontal velocity
    /// is held at zero while the tween drives the body; gravity keeps acting. The tween targets the
    /// body (DOKill on it stops the knockback). _onComplete runs when the motion ends, _onKill when the
    /// tween is killed or completes.
    /// </summary>
    public static Tweener DoSafeKnockback(Rigidbody2D _rb, Vector2 _colliderSize, Vector2 _direction, float _force, float _time, Action _onComplete, Action _onKill)
    {
        Vector2 totalOffset = _direction * (_force * _time * 0.5f);
        Vector2 castSize = new Vector2(Mathf.Max(0.001f, Mathf.Abs(_colliderSize.x) - 2f * knockbackSkin), Mathf.Max(0.001f, Mathf.Abs(_colliderSize.y) - 2f * knockbackSkin));
        Vector2 centerOffset = findColliderCenterOffset(_rb, _colliderSize);
        int layerMask = environmentMask();

        float progress = 0f;
        float travelled = 0f;
        bool blockedX = false;
        bool blockedY = false;

        Tweener tween = DOTween.To(() => progress, _p =>
        {
            progress = _p;
            if (_rb == null)
            {
                return;
            }

            // Decelerating profile: distance covered at progress p is 1 - (1 - p)^2 of the total.
            float shape = 1f - (1f - _p) * (1f - _p);
            float step = shape - travelled;
            travelled = shape;

            Vector2 position = _rb.position;
            Vector2 delta = totalOffset * step;

            if (!blockedX && delta.x != 0f)
            {
                float allowed = castAllowedDistance(_rb, position + centerOffset, castSize, new Vector2(Mathf.Sign(delta.x), 0f), Mathf.Abs(delta.x), layerMask);
                if (allowed < Mathf.Abs(delta.x))
                {
                    blockedX = true;
                }
                position.x += Mathf.Sign(delta.x) * allowed;
            }

            if (!blockedY && delta.y != 0f)
            {
                float allowed = castAllowedDistance(_rb, position + centerOffset, castSize, new Vector2(0f, Mathf.Sign(delta.y)), Mathf.Abs(delta.y), layerMask);
                if (allowed < Mathf.Abs(delta.y))
                {
                    blockedY = true;
                }
                position.y += Mathf.Sign(delta.y) * allowed;
            }

            _rb.position = position;
            _rb.velocity = new Vector2(0f, _rb.velocity.y);
        }, 1f, _time).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).SetTarget(_rb);

        tween.OnComplete(() =>
        {
            if (_onComplete != null)
            {
                _onComplete();
            }
        });
        tween.OnKill(() =>
        {
            if (_onKill != null)
            {
                _onKill();
            }
        });

        return tween;
    }

    /// <summary>
    /// How far (0.._distance) the box may move along _direction before it comes within the skin of a
    /// solid collider that is not part of the body.
    /// </summary>
    private static float castAllowedDistance(Rigidbody2D _rb, Vector2 _origin, Vector2 _size, Vector2 _direction, float _distance, int _layerMask)
    {
        int count = Physics2D.BoxCastNonAlloc(_origin, _size, 0f, _direction, knockbackHits, _distance + knockbackSkin, _layerMask);
        float allowed = _distance;
        for (int i = 0; i < count; i++)
        {
            RaycastHit2D hit = knockbackHits[i];
            if (hit.collider == null || hit.collider.isTrigger)
            {
                continue;
            }

            Rigidbody2D other = hit.rigidbody;
            if (other == _rb || (other != null && other.bodyType == RigidbodyType2D.Dynamic))
            {
                // The body itself, or something that moves (enemies, props): not a wall.
                continue;
            }

            allowed = Mathf.Min(allowed, Mathf.Max(0f, hit.distance - knockbackSkin));
        }
        return allowed;
    }

    /// <summary>
    /// Offset from the body's position to the centre of its collider of the given size (the collider of
    /// the body whose size is closest to it). Without one, the body's position is taken as its feet.
    /// </summary>
    private static Vector2 findColliderCenterOffset(Rigidbody2D _rb, Vector2 _colliderSize)
    {
        Vector2 offset = new Vector2(0f, Mathf.Abs(_colliderSize.y) * 0.5f);
        if (_rb == null)
        {
            return offset;
        }

        float bestDifference = float.MaxValue;
        foreach (Collider2D collider in _rb.GetComponentsInChildren<Collider2D>())
        {
            if (collider == null || collider.isTrigger)
            {
                continue;
            }

            Bounds bounds = collider.bounds;
            float difference = Mathf.Abs(bounds.size.x - Mathf.Abs(_colliderSize.x)) + Mathf.Abs(bounds.size.y - Mathf.Abs(_colliderSize.y));
            if (difference < bestDifference)
            {
                bestDifference = difference;
                offset = (Vector2)bounds.center - _rb.position;
            }
        }
        return offset;
    }

    /// <summary>
    /// Every layer except the actors' own (player, enemies, decoy, projectiles, UI, Ignore Raycast). The
    /// body's own colliders are skipped by their rigidbody instead, since it may share the Default layer
    /// with the level.
    /// </summary>
    private static int environmentMask()
    {
        int mask = ~0;
        string[] actorLayers = { "Ignore Raycast", "UI", "Enemy", "Player", "PlayerDecoy", "OnlyHitPlayer", "EnemyProjectile", "PlayerProjectile" };
        foreach (string layerName in actorLayers)
        {
            int layer = LayerMask.NameToLayer(layerName);
            if (layer >= 0)
            {
                mask &= ~(1 << layer);
            }
        }
        return mask;
    }
    #endregion
}
