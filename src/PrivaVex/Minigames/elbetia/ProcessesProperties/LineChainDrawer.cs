using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace PrivaVex.Minigames.elbetia.ProcessesProperties
{
    /// <summary>
    /// Draws one curve between two answer buttons and shows a right or wrong symbol at its middle;
    /// Hide leaves the line fully transparent until DrawLine fades it in.
    /// </summary>
    public class LineChainDrawer : MonoBehaviour
    {
        [SerializeField] private UILineRenderer _lineRenderer;
        [SerializeField] private RectTransform _selfRectTransform;
        [SerializeField] private Image _circleImage, _maskImage, _rightImage, _wrongImage;

        private Color _startColor;
        private Tween _lineTween;
        private Tween _colorTween;
        private Color _currentColor;

        private void Awake()
        {
            // The inspector colour is kept so Hide can reset the line to it, with alpha zero,
            // after SetColor has tinted it.
            _startColor = _lineRenderer.color;
            Hide();
        }

        public void SetColor(Color color)
        {
            _currentColor = color;
            // A new colour request kills the running fade so two colour tweens never fight over
            // the line.
            _colorTween?.Kill();
            
            _colorTween = _lineRenderer.DOColor(_currentColor, 0.5f).SetLink(_lineRenderer.gameObject);
        }

        public void ShowSymbol(bool isRight)
        {
            var symbolImage = isRight ? _rightImage : _wrongImage;
            // The circle takes the last colour passed to SetColor, so SetColor must run before
            // this for the circle to match the line.
            _circleImage.color = _currentColor;
            _circleImage.gameObject.SetActive(true);
            _maskImage.enabled = true;
            // The symbol's colour tweens to white and its scale grows from the zero set in Hide;
            // without Hide first the symbol would already be visible.
            symbolImage.DOColor(Color.white, 0.5f).SetLink(symbolImage.gameObject);
            symbolImage.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetLink(symbolImage.gameObject);
        }

        /// <summary>
        /// Draws a Bezier line or line
        /// </summary>
        /// <param name="from">Start point in worldspace</param>
        /// <param name="to">End point in worldspace</param>
        /// <param name="bezier">False to draw normal line</param>
        public void DrawLine(Vector3 from, Vector3 to, bool bezier = true, float bezierCenter = 0.5f)
        {
            // Values outside 0..1 would push the bend points past the ends of the line.
            bezierCenter = Mathf.Clamp01(bezierCenter);

            Vector2 lFrom = _selfRectTransform.InverseTransformPoint(from);
            Vector2 lTo = _selfRectTransform.InverseTransformPoint(to);

            // Points are ordered by x so the curve always runs left to right whichever order the
            // caller gives; at the same x the two ends are still kept apart.
            var leftMostPoint = lFrom.x < lTo.x ? lFrom : lTo;
            var rightMostPoint = lFrom.x < lTo.x ? lTo : lFrom;
            // The symbol sits at this point; with bezierCenter 0.5 and ends at x 0 and 200 it
            // lands at x 100.
            Vector2 center = Vector2.Lerp(leftMostPoint, rightMostPoint, bezierCenter);

            _rightImage.transform.localPosition = center;
            _wrongImage.transform.localPosition = center;
            _circleImage.transform.localPosition = center;

            float magnitude = Vector2.Distance(lFrom, lTo);
            var points = new System.Collections.Generic.List<Vector2>();

            if (bezier)
            {
                points.Add(leftMostPoint);
                // The control points are offset horizontally by a share of the full distance, so
                // the curve leaves and enters each end flat; with distance 200 and centre 0.4 they
                // sit 80 to the right of the left end and 120 to the left of the right end.
                points.Add(new Vector2(leftMostPoint.x + magnitude * bezierCenter, leftMostPoint.y));
                points.Add(new Vector2(rightMostPoint.x - magnitude * (1.0f - bezierCenter), rightMostPoint.y));
                points.Add(rightMostPoint);
            }
            else
            {
                points.Add(leftMostPoint);
                // The straight variant keeps four points, with controls only 2% of the distance in
                // from each end, so the path stays almost straight.
                points.Add(new Vector2(leftMostPoint.x + magnitude * 0.02f, leftMostPoint.y));
                points.Add(new Vector2(rightMostPoint.x - magnitude * 0.02f, rightMostPoint.y));
                points.Add(rightMostPoint);
            }

            _lineRenderer.Points = points.ToArray();
            _lineTween?.Kill();
            // The line starts transparent after Hide, so each draw fades it to full opacity over
            // one second.
            _lineTween = _lineRenderer.DOFade(1f, 1f).SetLink(gameObject);
        }

        public void Hide()
        {
            // Killing the fades stops a running DrawLine or SetColor from making the line visible
            // again after hiding.
            _lineTween?.Kill();
            _colorTween?.Kill();
            var currentColor = _startColor;
            currentColor.a = 0f;
            _lineRenderer.color = currentColor;

            _rightImage.transform.localScale = Vector3.zero;
            _wrongImage.transform.localScale = Vector3.zero;
            _circleImage.gameObject.SetActive(false);
            _maskImage.enabled = false;
        }
    }
}
