// Stand-in for Unity's legacy Animation, AnimationClip and AnimationState (headless: no curves; state time follows Time.time).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
    }

    public class AnimationState
    {
        bool _enabled;
        float _offset, _startedAt, _speed = 1f;

        internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode) { this.clip = clip; this.name = name; this.wrapMode = wrapMode; }

        public AnimationClip clip { get; }
        public string name { get; }
        public float length => clip.length;
        public WrapMode wrapMode;

        float Raw => _enabled ? _offset + (Time.time - _startedAt) * _speed : _offset;

        // A state that plays once stops and rewinds when it reaches its end, as Unity's does.
        void Settle()
        {
            if (_enabled && (wrapMode == WrapMode.Default || wrapMode == WrapMode.Once) && (_speed >= 0f ? Raw >= length : Raw <= 0f))
            { _enabled = false; _offset = 0f; }
        }

        public bool enabled
        {
            get { Settle(); return _enabled; }
            set { Settle(); if (value == _enabled) return; _offset = Raw; _startedAt = Time.time; _enabled = value; }
        }

        public float time
        {
            get { Settle(); return Raw; }
            set { _offset = value; _startedAt = Time.time; }
        }

        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set => time = value * length;
        }

        public float speed
        {
            get => _speed;
            set { _offset = Raw; _startedAt = Time.time; _speed = value; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // Names and clips are the component's data (copied by Instantiate); the states are built from them per instance.
        List<string> _names = new List<string>();
        List<AnimationClip> _clips = new List<AnimationClip>();
        [NonSerialized] List<AnimationState> _stateList;
        AnimationClip _clip;
        WrapMode _wrapMode;

        public bool playAutomatically = true;

        List<AnimationState> States
        {
            get
            {
                if (_stateList != null) return _stateList;
                _stateList = new List<AnimationState>();
                for (int i = 0; i < _names.Count; i++) _stateList.Add(new AnimationState(_clips[i], _names[i], _wrapMode));
                return _stateList;
            }
        }

        public WrapMode wrapMode
        {
            get => _wrapMode;
            set { _wrapMode = value; foreach (var s in States) s.wrapMode = value; }
        }

        public AnimationClip clip
        {
            get => _clip;
            set { _clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }

        public AnimationState this[string name] => States.Find(s => s.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            var states = States;
            int i = _names.IndexOf(newName);
            if (i >= 0) { _names.RemoveAt(i); _clips.RemoveAt(i); states.RemoveAt(i); }
            _names.Add(newName);
            _clips.Add(clip);
            states.Add(new AnimationState(clip, newName, _wrapMode));
        }

        public int GetClipCount() => _names.Count;

        public bool isPlaying => States.Exists(s => s.enabled);
        public bool IsPlaying(string name) => this[name] != null && this[name].enabled;

        public bool Play() => _clip != null && Play(_clip.name);

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            // Stops and rewinds every other playing state because this stub has no layers, while
            // Unity's default PlayMode.StopSameLayer stops only the states in the same layer.
            foreach (var s in States) if (s != state && s.enabled) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            return true;
        }

        public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in States) s.time = 0f; }

        public IEnumerator GetEnumerator() => States.GetEnumerator();
    }
}
