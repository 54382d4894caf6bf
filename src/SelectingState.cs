using UnityEngine;

enum SelectingState { INITIAL, SIZING, RAYCASTING, DRAGGING, RELEASING };
