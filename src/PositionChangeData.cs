/*
 * Moves a group of transforms between their starting local pose and a target transform's pose
 * using half-second DOTween animations. Each object's starting position, scale and rotation are
 * captured once, and both move methods call Init first, so the capture happens before any tween
 * can change the pose.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace CasinoGames
{
    [Serializable]
    public class PositionChangeData
    {
        public List<PositionData> positionData;
        bool isInitialized;

        public void Init()
        {
            if (!isInitialized)
            {
                for (int i = 0; i < positionData.Count; i++)
                {
                    positionData[i].Init();
                }
            }

            // The flag keeps later calls from overwriting the captured pose with a position
            // reached mid-animation.
            isInitialized = true;
        }

        public void MoveToInitialPos()
        {
            Init();
            for (int i = 0; i < positionData.Count; i++)
            {
                positionData[i].MoveToInitialPos();
            }
        }

        public void MoveToTargetPos()
        {
            Init();
            for (int i = 0; i < positionData.Count; i++)
            {
                positionData[i].MoveToTargetPos();
            }
        }

        [Serializable]
        public class PositionData
        {
            const float ANIMATION_TIME = 0.5f;
            public Transform objectTransform;
            public Transform targetTransform;
            Vector3 initialPos;
            Vector3 initialScale;
            Quaternion initialRotation;

            public void Init()
            {
                // Local values are stored, so the pose is relative to the parent.
                initialPos = objectTransform.localPosition;
                initialScale = objectTransform.localScale;
                initialRotation = objectTransform.localRotation;
            }

            public void MoveToInitialPos()
            {
                // Running tweens on this transform are killed first, so the new move, scale and
                // rotate tweens do not compete with earlier ones.
                objectTransform.DOKill();
                objectTransform.DOLocalMove(initialPos, ANIMATION_TIME);
                objectTransform.DOScale(initialScale, ANIMATION_TIME);
                objectTransform.DOLocalRotateQuaternion(initialRotation, ANIMATION_TIME);
            }

            public void MoveToTargetPos()
            {
                // The move happens only when the zoom-deactivate effect exists and is inactive. In
                // every other case the call does nothing.
                if (InGameUiManager.instance.zoomDeactivateEffect != null &&
                    InGameUiManager.instance.zoomDeactivateEffect.activeInHierarchy == false)
                {
                    objectTransform.DOKill();
                    // The target's local values are copied, so both transforms need comparable
                    // parents for the pose to match.
                    objectTransform.DOLocalMove(targetTransform.localPosition, ANIMATION_TIME);
                    objectTransform.DOScale(targetTransform.localScale, ANIMATION_TIME);
                    objectTransform.DOLocalRotateQuaternion(targetTransform.localRotation, ANIMATION_TIME);
                }
            }
        }
    }
}
