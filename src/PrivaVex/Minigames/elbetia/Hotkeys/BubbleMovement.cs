/*
 * Floats an object upward at a random speed while it sways sideways around its starting x in a
 * sine wave with random amplitude, rate and phase. _inMove starts false, so nothing moves until
 * ResumeMove is called. StopMove freezes the object, and Speed can be changed from outside.
 */
using System;
using UnityEngine;

namespace PrivaVex.Minigames.elbetia.Hotkeys
{
    public class BubbleMovement : MonoBehaviour
    {
        [SerializeField] private float _minSpeed;
        [SerializeField] private float _maxSpeed;

        [SerializeField] private float _minHorizontalDelta;
        [SerializeField] private float _maxHorizontalDelta;
        
        private Vector3 _startPosition;
        private float _speed;
        private float _horizontalAmplitude;
        private float _horizontalSpeed;
        private bool _inMove;
        private float _horizontalOffset;
        
        public float Speed { get => _speed; set => _speed = value; }

        private void Start()
        {
            // The sway is centred on this x, while the y position keeps adding up.
            _startPosition = transform.position;
            _speed = UnityEngine.Random.Range(_minSpeed, _maxSpeed);
         
            _horizontalAmplitude = UnityEngine.Random.Range(_minHorizontalDelta, _maxHorizontalDelta);
            _horizontalSpeed = UnityEngine.Random.Range(0.5f, 1.5f);
            // A random phase between 0 and 2π keeps bubbles from swaying together.
            _horizontalOffset = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
        }

        public void StopMove()
        {
            _inMove = false;
        }

        public void ResumeMove()
        {
            _inMove = true;
        }
        
        private void Update()
        {
            if(_inMove == false) return;
            transform.position += Vector3.up * _speed * Time.deltaTime;
            
            // Uses Time.time, so the sway phase keeps advancing while stopped. With amplitude 2,
            // rate 1, phase 0 and time π/2, the offset is 2 and x becomes start.x + 2.
            float horizontalOffset = Mathf.Sin(Time.time * _horizontalSpeed + _horizontalOffset) * _horizontalAmplitude;
            transform.position = new Vector3(_startPosition.x + horizontalOffset, transform.position.y, transform.position.z);

        }
    }
}
