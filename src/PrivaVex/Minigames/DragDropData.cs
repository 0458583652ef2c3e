/*
 * Holds the configuration for a drag-and-drop minigame: the piece and target-slot entries, the
 * prefabs for both and the outline colors, exposed through read-only accessors.
 */
using System;
using System.Collections.Generic;
using PrivaVex.Data;
using Spine.Unity;
using UnityEngine;

namespace PrivaVex.Minigames
{
    public class DragDropData : MinigameData
    {
        /// <summary>
        /// Describes one piece: its id, text, image, sound and Spine animation, plus an alternate
        /// image, two colors and a spare flag.
        /// </summary>
        [Serializable]
        public struct PuzzleBasePieceData
        {
            public int id;
            public string pieceText;
            public Sprite pieceImage;

            // Дополнительная картинка-замена для пазлов
            public Sprite additionalPieceImage;

            // Цвет замены для пазлов
            public Color color;

            // Дополнительный цвет-замена для пазлов
            public Color additionalColor;
            public AudioClip pieceAudioClip;

            public SkeletonDataAsset pieceAnimation;

            // Дополнительный вспомогательный bool
            public bool additionalBool;

        }
        
        /// <summary>
        /// Describes one target slot with the same id, text, image, sound and animation fields as a
        /// piece, but without alternates.
        /// </summary>
        [Serializable]
        public struct PuzzleBaseTargetSlotData
        {
            public int id;
            public string slotText;
            public Sprite slotImage;
            public AudioClip slotAudioClip;
            public SkeletonDataAsset slotAnimation;

        }

        [SerializeField] protected List<PuzzleBasePieceData> puzzleBasePieces;
        [SerializeField] protected List<PuzzleBaseTargetSlotData> puzzleBaseTargetSlots;
        [SerializeField] protected GameObject piecePrefab;
        [SerializeField] protected GameObject targetSlotPrefab;
        [SerializeField] Color _rightOutlineColor;
        [SerializeField] Color _wrongOutlineColor;

        /// <summary>
        /// These return the serialized lists themselves, so changes made through them alter this
        /// object's data.
        /// </summary>
        internal List<PuzzleBasePieceData> PuzzleBasePieces => puzzleBasePieces;
        internal List<PuzzleBaseTargetSlotData> PuzzleBaseTargetSlots => puzzleBaseTargetSlots;
        internal GameObject PiecePrefab => piecePrefab;
        internal GameObject TargetSlotPrefab => targetSlotPrefab;
        public Color RightOutlineColor => _rightOutlineColor;
        public Color WrongOutlineColor => _wrongOutlineColor;
    }
}
