/*
 * Moves the player between two depth lanes marked by frontMove and backMove. Pressing W when the
 * front lane is nearest, or S when the back is nearest, sends the player to the other lane. With
 * autoMoveToZeroZ, the player is sent to frontMove whenever farther than 1.5 from it. During the
 * move, input is taken over and velocity zeroed. doLayerMove walks the player at speed 2 until
 * moveCharacter reports arrival. Then endLayerMove snaps x and z and releases input.
 */
using UnityEngine;

namespace DorbeTix.Trigger
{
	public class moveZTarget : playerTrigger 
	{
		private bool isMoveLayer;
		
		public Transform frontMove, backMove;
		
		private Transform gotoMove;

		public bool autoMoveToZeroZ;
		
		public override void customTriggerColliderMethod()
		{		
			if(!isMoveLayer)
			{
				if(autoMoveToZeroZ)
				{
					setupLayerMoveZero();
				}
				else
				{
					// Either key starts the move to the opposite lane, chosen in setupLayerMove.
					if(Input.GetKey(KeyCode.W) && returnClosestLayer() == frontMove)
					{
						setupLayerMove();
					}
					
					if(Input.GetKey(KeyCode.S) && returnClosestLayer() == backMove)
					{
						setupLayerMove();
					}
				}

			}
			else
			{
				doLayerMove();
			}
		}
		
		private Transform returnClosestLayer()
		{
			// Compares full 3D distances; on a tie, backMove counts as closest.
			float distFront = Mathf.Abs(Vector3.Distance(character.transform.position, frontMove.position));
			float distBack = Mathf.Abs(Vector3.Distance(character.transform.position, backMove.position));

			if(distFront < distBack)
			{
				return frontMove;
			}
			
			return backMove;
		}
		
		private void setupLayerMoveZero()
		{
			// Height is ignored; within 1.5 on the horizontal plane no move starts.
			float distFront = Mathf.Abs(Vector3.Distance(character.transform.position, new Vector3(frontMove.position.x, character.transform.position.y, frontMove.position.z)));
			
			if(distFront < 1.5f)
			{
				return;
			}
			
			setupLayerMoveInput();	
			
			gotoMove = frontMove;
		}
		
		private void setupLayerMove()
		{
			setupLayerMoveInput();	
			
			Transform closestLayer = returnClosestLayer();

			if(closestLayer == frontMove)
			{
				gotoMove = backMove;
			}
			else
			{
				gotoMove = frontMove;
			}
		}
		
		private void setupLayerMoveInput()
		{
			isMoveLayer = true;
			if(!input)
			{
				input = currentCollider.GetComponentInChildren<DorbeTix.Movement.inputOverride>();
			}

			input.overrideInput = true;
			
			character.movementRigidbody.velocity = Vector3.zero;
			// Drag 30 keeps leftover physics motion from drifting the player during the scripted
			// move.
			character.movementRigidbody.drag = 30;
		}
		
		private void endLayerMove()
		{
			// Snaps exactly onto the lane's x and z and keeps the current height.
			character.transform.position = new Vector3(gotoMove.position.x, character.transform.position.y, gotoMove.position.z);
			isMoveLayer = false;
			input.overrideInput = false;

		}
		
		private void doLayerMove()
		{			
			character.RotateToDirection(gotoMove.position, character.rotateSpeed*4f, true);
			
			// Eases the animator's moveSpeed 35% toward 1 per call, from 0 to 0.35 and then
			// 0.5775.
			float newSpeed = Mathf.Lerp(character.charAnimate.animate.GetFloat("moveSpeed"), 1, 0.35f);
			
			character.charAnimate.animate.SetFloat("moveSpeed", newSpeed);
			if(character.moveCharacter(new Vector3(gotoMove.position.x, character.transform.position.y, gotoMove.position.z), 2, 0.05f))
			{
				endLayerMove();
			}
		}
	}	
}
