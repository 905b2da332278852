using System;
using UnityEngine;

// 크리쳐나 건물에 적용되는 버프 정보 
public class BuffInfo
{
		
		// 기본정보		
		public int buffTblIndex;

		// 서버와 시간 동기화를 해야 하므로 서버에서 내려온 최종 종료 시간을 갖는다.
		public DateTime finishTime;
}
