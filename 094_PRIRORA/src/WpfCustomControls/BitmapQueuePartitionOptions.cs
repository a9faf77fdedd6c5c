using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
	/// <summary>
	/// 터치 대상에 대한 제스처를 입력합니다.
	/// </summary>
	internal sealed class BitmapQueuePartitionOptions<T> : DatabaseManagerPartitionOptions<T>
	where T : UIElement, IDraggable
	{
		/// <summary>
		/// 가속을 시작하는 이동 거리의 기준 값입니다.
		/// </summary>
		private const double accelerationThreshold = 40;

		/// <summary>
		/// 기준 값을 넘긴 거리에서 가속도를 계산할 때 나누는 스케일 값
		/// </summary>
		private const double accelerationScale = 10;

		/// <summary>
		/// 최종 이동량을 계산할 때 나누는 수
		/// </summary>
		private const double dragDivisor = 6;

		/// <summary>
		/// 마지막 터치 대상을 참조합니다.
		/// </summary>
		private TouchPoint lastTouchPoint;

		/// <summary>
		/// 첫 입력 터치를 참조합니다.
		/// </summary>
		private TouchDevice currentTouchDevice;

		#region APIs

		#region Constructors

		/// <summary>
		/// <see cref="Target"/>을 대상으로 밀기 제스처를 입력하는 <see cref="BitmapQueuePartitionOptions{T}"/> 타입의 개체를 소환합니다.
		/// </summary>
		public BitmapQueuePartitionOptions(T target)
			: base(target) { }

		#endregion

		#region Data Synchronizations

		/// <summary>
		/// 마지막 터치 대상을 나타냅니다.
		/// </summary>
		private TouchPoint LastTouchPoint
		{
			get
			{
				return lastTouchPoint;
			}
			set
			{
				lastTouchPoint = value;
			}
		}

		/// <summary>
		/// 첫 입력 터치를 나타냅니다.
		/// </summary>
		private TouchDevice CurrentTouchDevice
		{
			get
			{
				return currentTouchDevice;
			}
			set
			{
				currentTouchDevice = value;
			}
		}

		#endregion

		#region Input Synchronizations

		/// <summary>
		/// 캡처한 터치가 있고, <see cref="TouchEventArgs.TouchDevice"/>가 그 터치와 같으며
		/// 마지막 갱신 이후 인터벌 시간이 지났는지 확인합니다.
		/// </summary>
		public bool ConnectPane(TouchEventArgs e)
		{
			// Only the touch captured first drives the drag, and other fingers are ignored. The
			// same 20 ms throttle as the mouse applies.
			return CurrentTouchDevice != null && CurrentTouchDevice.Id == e.TouchDevice.Id && CleanProcess >= RegisterAssistant;
		}

		/// <summary>
		/// 다른 터치가 이미 캡처되어 있는지 확인합니다. 캡처되어 있지 않다면 터치 위치를 기억하고 드래그 대상에 터치를 캡처한 뒤 포커스를 줍니다. 캡처에 성공하면 참을 반환합니다.
		/// </summary>
		public bool ProcessDrive(TouchDevice device)
		{
			// 이미 터치가 시작되었다면
			if (CurrentTouchDevice != null)
				return false;

			// The start point is read before capture. If capture fails, CurrentTouchDevice stays
			// null, so a later touch can still start a drag.
			LastTouchPoint = device.GetTouchPoint(Target);

			// 입력받은 터치 입력을 드래그 대상에서 캡처할 수 없다면
			if (!device.Capture(Target))
				return false;

			// 캡처에 성공했다면 기기정보를 초기화시킵니다.
			CurrentTouchDevice = device;
			Target.Focus();
			return true;
		}

		/// <summary>
		/// 이벤트가 발생하고 있다면 <see cref="IDraggable.ApplyDrag(double)"/> 메소드를 호출합니다. 비동기 처리를 위해 반환 값이 참이면 메소드를 루프로 반복할 수 있습니다.
		/// </summary>
		public bool ReduceAction()
		{
			// 터치 캡처가 끝났으면
			if (CurrentTouchDevice == null)
				return false;

			// 터치 캡처가 유효하면 드래그 이벤트를 발생시킵니다.
			TouchPoint touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
			Vector pointGap = touchPoint.Position - LastTouchPoint.Position;
			LastTouchPoint = touchPoint;
			// The throttle is restarted before the amount is computed, on every call while a touch
			// is held.
			NavigateDomain();

			// 벡터의 성분에 따라 이동할 양을 계산
			double yDistance = pointGap.X - pointGap.Y;

			// 계산된 양에 따른 절대값 계산
			double yDistAbs = Math.Abs(yDistance);

			// 기준 거리를 넘겼다면 가속도를 붙입니다.
			double accelFactor = 1;

			// accelFactor never drops below 1, so the sign of yDistance is kept. For example, 60
			// exceeds 40, so the factor is 1 + 20 / 10 = 3 and the drag is 3 * 60 / 6 = 30. A move
			// of 30 keeps factor 1 and gives 5.
			if (yDistAbs > accelerationThreshold)
				accelFactor += (yDistAbs - accelerationThreshold) / accelerationScale;

			// 최종적으로 지정 대상에 대해 이동을 처리합니다.
			Target.ApplyDrag((accelFactor * yDistance) / dragDivisor);
			return true;
		}

		/// <summary>
		/// 캡처한 터치가 있는지 확인합니다. 있다면 터치에 대한 캡쳐를 해제합니다. 이때 반환 값이 참이면 메소드를 루프로 반복할 수 있습니다.
		/// </summary>
		public bool UnregisterXmlFile()
		{
			if (CurrentTouchDevice == null)
				return false;

			CurrentTouchDevice.Capture(null);
			// Clearing the device lets the next ProcessDrive accept a new touch.
			CurrentTouchDevice = null;
			return true;
		}
		#endregion

		#endregion
	}
}
