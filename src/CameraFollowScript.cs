/*
 * Moves the camera each frame so it follows the current dino from behind and above, turning with
 * it. It reads the animator's "Turn" float only in the launched state. A failed end of run lowers
 * the uphill offset instead. Lateral offset, pitch and position are eased with Lerp, using speeds
 * set in the inspector. It also runs in edit mode.
 */
using UnityEngine;

//the camera will use this script to follow the dino
[ExecuteInEditMode]
public class CameraFollowScript : MonoBehaviour {

	public static CameraFollowScript instance = null;

	public Transform mStudTweenLocation;

    [Range(0,20)]
    public float mCameraHeight;
    [Range(0,20)]
    public float mZFollowOffset;
    [Range(0,45)]
    public float mCameraTilt;

    [Range(-100000,100000)]
    public float mCameraFollowSpeed;
    [Range(-100000,100000)]
    public float mCameraRotateSpeed;
    [Range(-100000, 100000)]
    public float mCameraRotateHorizontalSpeed;

    public float mCameraUphillOffset;
    float mTurnAngle = 0;

    float mMoveAmount = 0;

    [Range(0, 10000)]
    public float mLateralSpeed;

    [Range(0, 10000)]
    public float mVertRotSpeed;
  
    [Range(0, 10000)]
    public float mHorRotSpeed;

    float mCurrUphillOffset = 0;
	float mCurrTurnAngle = 0;

	void Start () {
		instance = this;
	}
	
	void Update () {
        
        if (GameManager.instance && GameManager.instance.mCurrentDinoGO )
        {
			if ( GameManager.instance.mCurrentDinoController.mAnim && GameManager.instance.currentState == GameManager.GameState.launched ) {
	            mTurnAngle = GameManager.instance.mCurrentDinoController.mAnim.GetFloat("Turn");
	
	            // Maps Turn from 0..1 to -75..75 degrees; for example, 0.5 gives 0 and 1 gives 75.
	            mTurnAngle = (150 * mTurnAngle) - 75;
	
				mCurrTurnAngle = Mathf.Lerp( mCurrTurnAngle, mTurnAngle, Time.deltaTime * mHorRotSpeed );
			}
            else if ( GameManager.instance.mCurrentDinoController.mAnim && GameManager.instance.currentState == GameManager.GameState.endRun &&  !GameManager.instance.mSuccess )
            {
                // After the division by 1.5 below, this gives a pitch target of about -13.3
                // degrees added to the tilt.
                mCameraUphillOffset = -20;
            }

            // The camera slides against the turn: an angle of 75 gives a target x offset of -7.5.
            mMoveAmount = Mathf.Lerp(mMoveAmount, -mTurnAngle * 0.1f, Time.deltaTime * mLateralSpeed);

			mCurrUphillOffset = Mathf.Lerp( mCurrUphillOffset, mCameraUphillOffset / 1.5f, Time.deltaTime * mVertRotSpeed );

            if ( Time.deltaTime != 0 )
            {
                // The target sits mZFollowOffset behind the dino on world z. When deltaTime times
                // the speed reaches 1 or more, Lerp clamps and the camera snaps to the target.
                transform.position = Vector3.Lerp(transform.position, GameManager.instance.mCurrentDinoGO.transform.position + new Vector3(mMoveAmount, mCameraHeight - 0.5f, -mZFollowOffset), Time.deltaTime * mCameraFollowSpeed);
				transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.Euler( new Vector3(mCameraTilt + mCurrUphillOffset, mTurnAngle, 0) ), Time.deltaTime * mCameraRotateSpeed );

            }

		}
	}

    public void ShakeCamera()
    {

    }
}
