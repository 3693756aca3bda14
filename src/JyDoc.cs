/*
 * JyDoc reads static-load test records from a database table, from a pair of load and unload
 * grids, or from a JYC byte array, and keeps them as grades sorted by grade number, each holding
 * records sorted by sample index. Every constructor first resets state with InitData and then
 * hands a table in one detail-column layout to MakeJyData, which merges rows through AppendToList,
 * moves repeated samples into a change list and derives per-grade settlement, durations and the
 * summary info that every later method reads. From that state the class builds report tables,
 * check strings and a status object, draws GIF charts through the nested Curve subclasses, and
 * writes a JYC byte array whose section lengths are computed in advance from the same record
 * counts. Theoretical loads are held as given, or divided by the board area while ground-test mode
 * is on through its property; the tables multiply them back where they report theoretical load.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;

namespace BelreRo
{
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// 静载数据文件相关类
	public class JyDoc
	{
		#region Curve_Class
		/// <summary>
		/// Entries of the grade, record and change lists are structs, so a List indexer returns a
		/// copy; every edit in this class reads the element, changes the copy and stores it back,
		/// as kNTokPa and AppendToList do, or the change is lost.
		/// </summary>
		internal struct JyRecordStruct	// 记录信息
		{
			public short nGrade;						//	荷载级数（从0开始）
			public short nIndex;						//	采样次数（从1开始）
			public DateTime SampleTime;					//	采样时间（上传获得的数据以上传时间为初始值）
			public float fQGrade;						//	加载等级（理论荷载，先用负数，转换坐标时使用的是绝对值）
			public short nDirect;						//	加载方向（0表示卸载，1表示加载，IsGroundTest("RealPress有效")为真时加载方向取反）
			public short nTimeCount;					//	采样时间（累计时间，单位：分钟，最小值1）
			public float fQ;							//	实测荷载（kN，先用负数，转换坐标时使用的是绝对值）
			public float? fP;							//	压力传感器读数（实地试验为0，单位：MPa，先用负数）
			public float?[] fS;							//  各下测量通道的位移（下沉为正，上拔为负，单位：mm，先用负数）
			public float fSAverage;						//  下测量平均位移（下沉为正，上拔为负，单位：mm，先用负数）
			public float?[] fUpS;						//  各上测量通道的位移（下沉为正，上拔为负，单位：mm，先用负数）
			public float fUpSAverage;					//  上测量平均位移（下沉为正，上拔为负，单位：mm，先用负数，如无上测量数据取下测量平均位移）
			/// <summary>
			/// Besides identifying the sample, nId decides which of two records with the same grade
			/// and index stays in the grade list (the larger one) and orders each change list.
			/// </summary>
			public int nId;								//	记录ID，本次分级内唯一的标识
			public DateTime CreateTime;					//	创建时间（系统自动生成的，为修改后记录排序时使用）
		}
		internal struct JyGradeStruct	// 分级信息
		{
			public short nGrade;						//	加载级数（从0开始）
			public short nDirect;						//	加载方向（0表示卸载，1表示加载，IsGroundTest("RealPress有效")为真时加载方向取反）
			public float fQGrade;						//	各级理论荷载（先用负数，转换坐标时使用的是绝对值）
			public short nTime;							//	本级加载时间（单位：分钟）
			public short nTotalTime;					//	累计加载时间（单位：分钟）
			public float fSInGrade;						//	本级下测量平均沉降量（单位：mm）
			public float fSEnd;							//	本级下测量平均稳定沉降量（单位：mm）
			public float fSUpInGrade;					//	本级上测量平均沉降量（单位：mm）
			public float fSUpEnd;						//	本级上测量平均稳定沉降量（单位：mm）
			/// <summary>
			/// Sorted by nIndex ascending by AppendToList; MakeJyData takes the grade's nTime,
			/// fSEnd and fSUpEnd from its last entry.
			/// </summary>
			public List<JyRecordStruct> RecordList;		//  记录数据
		}
		internal struct JyDataInfoStruct	// 静载数据信息
		{
			public short nGradeCount;					//  加卸载级数之和
			/// <summary>
			/// This is the index of the first grade whose direction is not 1, so every grade after
			/// the first unloading grade counts as unloading, and nGradeCount equals
			/// nLoadGradeCount plus nUnloadGradeCount.
			/// </summary>
			public short nLoadGradeCount;				//  加载级数
			public short nUnloadGradeCount;				//  卸载级数
			public short nGradeTimeMax;					//  最大加荷时间
			public float fSMin;							//  最小下测量平均位移（先用负数，转换坐标时使用的是绝对值）
			public float fSMax;							//  最大下测量平均位移（可能小于0）
			public float fQMax;							//  最大加载等级（理论荷载）
			/// <summary>
			/// Distinct TimeCount values of all records in load grades; MakeLoadTable uses them as
			/// rows and the JYC parameter block turns them into sample gaps.
			/// </summary>
			public List<short> LoadTimeList;			//  加载时间单调递增排序表
			public List<short> UnloadTimeList;			//  卸载时间单调递增排序表
			/// <summary>
			/// One flag per channel: a down channel stays true only while every record read has a
			/// value for it, and an up channel becomes true once any record has one.
			/// </summary>
			public bool[] SensorDown;					//  下测量位移传感器
			public bool[] SensorUp;						//  上测量位移传感器
			public float fUpSMin;						//  最小上测量平均位移（先用负数，转换坐标时使用的是绝对值）
			public float fUpSMax;						//  最大上测量平均位移（可能小于0）
		}
		internal struct JyChangedRecordStruct	// 修改后的记录信息
		{
			public short nGrade;						//	加载级数（从0开始）
			public short nIndex;						//	采样次数（从1开始）
			/// <summary>
			/// Kept in ascending nId order without duplicates, so the first entry is the version
			/// with the smallest id.
			/// </summary>
			public List<JyRecordStruct> RecordList;		//  修改前和修改后的记录数据
		}
		/// <summary>
		/// Grades in ascending nGrade order; each grade is created by AppendToList from the first
		/// record seen for it.
		/// </summary>
		private List<JyGradeStruct> m_JyData;						//  记录数据
		/// <summary>
		/// Ordered by grade, then sample index, with one entry per grade and index pair that
		/// arrived more than once.
		/// </summary>
		private List<JyChangedRecordStruct> m_ChangedData;			//  修改后的记录数据
		/// <summary>
		/// Filled by the summary pass at the end of MakeJyData; its fQMax is rescaled with the
		/// grade loads by kNTokPa and kPaTokN.
		/// </summary>
		private JyDataInfoStruct m_JyDataInfo;						//  静载数据信息
		/// <summary>
		/// Assigned field by field in GetJyFileStatus, which returns it.
		/// </summary>
		private JyFileStatus m_JyFileStatus;						//  静载数据文件状态
		internal List<JyGradeStruct> JyData	{ get { return m_JyData; } }			//  返回加卸载记录
		internal JyDataInfoStruct JyDataInfo { get { return m_JyDataInfo; } }		//  返回静载数据信息

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 绘制曲线图相关的Doc
		private int m_nImageWidth;					//  图像大小
		private int m_nImageHeight;					//  图像大小
		private bool m_bIsUp;						//  绘制上拔曲线
		private bool m_bIsGroundTest;				//  绘制岩土测试曲线（影响s=>Coordinate函数的行为）
		private float m_fBoardArea;					//  承压板面积
		private bool m_bIsDrawUpChannel;			//  绘图是否绘制上测量通道数据
		private bool m_bIncludeUpChannel;			//  数据是否包含上测量通道数据
		/// <summary>
		/// These identity strings are set by the constructor that takes basicInfo, and the serial
		/// and pile numbers also by the JYC reader; they default to empty strings.
		/// </summary>
		private string m_strMachineId;				//  仪器编号
		private string m_strPileNo;					//  桩号
		private string m_strSerialNo;				//  流水号
		/// <summary>
		/// Text that GetParamFromXML searches; when it is empty, MakeJycFile writes zero-filled
		/// areas instead of the source head, source and change sections.
		/// </summary>
		private string m_strSourceParam;			//  原始参数
		public int ImageWidth							//  获取或设置图像大小
		{
			get { return m_nImageWidth; }
			set { m_nImageWidth = value; }
		}
		public int ImageHeight
		{
			get { return m_nImageHeight; }
			set { m_nImageHeight = value; }
		}
		public bool IsUp								//  绘制上拔曲线（绘制岩土测试曲线时无效）
		{
			get { return m_bIsUp; }
			// Ground-test mode forces this to false, and turning ground-test mode on clears it
			// too, so uplift axes and pressure units never combine.
			set { if (m_bIsGroundTest) m_bIsUp = false; else m_bIsUp = value; }
		}
		public bool IsGroundTest						//  绘制岩土测试曲线（kPa=>时需要调用IsGroundTest/BoardArea,不需要对Qs图坐标改变绝对值）
		{
			get { return m_bIsGroundTest;}
			set
			{
				// Only a real change converts the loads, so assigning the same value twice does
				// not divide them twice. Example: with area 0.5, turning the mode on maps a 400
				// grade to 800, and turning it off maps it back to 400.
				if (m_bIsGroundTest != value)
				{
					m_bIsGroundTest = value;
					if (m_bIsGroundTest)
					{
						m_bIsUp = false;
						kNTokPa();
					}
					else
					{
						kPaTokN();
					}
				}
			}
		}
		public bool IsDrawUpChannel						//  绘图时是否绘制上测量通道数据
		{
			get { return m_bIsDrawUpChannel; }
			set { m_bIsDrawUpChannel = value; }
		}
		public bool IsIncludeUpChannel					//  数据是否包含上测量通道数据
		{
			get { return m_bIncludeUpChannel; }
		}
		public float BoardArea							//  获取或设置承压板面积
		{
			get { return m_fBoardArea; }
			set
			{
				// Areas of 0.001 or less are ignored and the old area stays. In ground-test mode
				// the loads are first multiplied by the old area and then divided by the new one;
				// e.g. old area 0.5 and stored 800 give 400, and a new area of 2.0 then gives 200.
				if (value > 0.001f)
				{
					if (m_bIsGroundTest)
					{
						kPaTokN(); // 由kPa转为kN（执行此操作前对压板面积数据赋予新值）
						m_fBoardArea = value;
						kNTokPa();
					}
					else
					{
						m_fBoardArea = value;
					}
				}
			}
		}
		/// <summary>
		/// Divides the summary maximum and the theoretical load of every grade and record by the
		/// board area; measured load, pressure and displacements are left unchanged. An area of
		/// 0.001 or less skips the whole step, so a zero area never scales anything.
		/// </summary>
		private void kNTokPa()							//  设置是kPa，把kN转为kPa
		{
			if (m_fBoardArea <= 0.001f) return;
			m_JyDataInfo.fQMax /= m_fBoardArea;
			for (int i = 0; i < m_JyData.Count; i++)
			{
				JyGradeStruct grade = m_JyData[i];
				for (int j = 0; j < grade.RecordList.Count; j++)
				{
					JyRecordStruct record = grade.RecordList[j];
					record.fQGrade /= m_fBoardArea;
					grade.RecordList[j] = record;
				}
				grade.fQGrade /= m_fBoardArea;
				m_JyData[i] = grade;
			}
		}
		/// <summary>
		/// Multiplies the same fields that kNTokPa divides, so calling the pair with one area
		/// returns the values to where they started, apart from float rounding.
		/// </summary>
		private void kPaTokN()							//  设置不是kPa，把kPa转为kN
		{
			if (m_fBoardArea <= 0.001f) return;
			m_JyDataInfo.fQMax *= m_fBoardArea;
			for (int i = 0; i < m_JyData.Count; i++)
			{
				JyGradeStruct grade = m_JyData[i];
				for (int j = 0; j < grade.RecordList.Count; j++)
				{
					JyRecordStruct record = grade.RecordList[j];
					record.fQGrade *= m_fBoardArea;
					grade.RecordList[j] = record;
				}
				grade.fQGrade *= m_fBoardArea;
				m_JyData[i] = grade;
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 初始化数据
		private void InitData()
		{
			// Resets every field before a constructor loads data. All 12 down channels start as
			// present and all up channels as absent; MakeJyData then clears or sets them per
			// record. The board area starts at 1.0, so a conversion before a real area is set
			// leaves loads unchanged, and the default image is 480 wide and 640 high.
			m_bIsUp = false;
			m_bIsGroundTest = false;
			m_bIsDrawUpChannel = false;
			m_bIncludeUpChannel = false;
			m_fBoardArea = 1.0f;
			m_nImageWidth = 480;
			m_nImageHeight = 640;
			m_JyData = new List<JyGradeStruct>();
			m_ChangedData = new List<JyChangedRecordStruct>();
			m_JyDataInfo = new JyDataInfoStruct();
			m_JyDataInfo.LoadTimeList = new List<short>();
			m_JyDataInfo.UnloadTimeList = new List<short>();
			m_JyDataInfo.SensorDown = new bool[12];
			m_JyDataInfo.SensorUp = new bool[12];
			for (int i = 0; i < m_JyDataInfo.SensorDown.Length; i++)
			{
				m_JyDataInfo.SensorDown[i] = true;
				m_JyDataInfo.SensorUp[i] = false;
			}
			m_strMachineId = string.Empty;
			m_strPileNo = string.Empty;
			m_strSerialNo = string.Empty;
			m_strSourceParam = string.Empty;
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 把记录插入排序链中
		private void InsertToList(ref JyChangedRecordStruct Data, JyRecordStruct Record)
		{
			// Inserts Record into Data.RecordList in ascending nId order; an entry with the same
			// nId leaves the list as it is. Example: ids 7 and 12 plus 9 give 7, 9, 12, and adding
			// 12 again changes nothing. Data is passed by ref because the caller holds a struct
			// copy taken from m_ChangedData and writes it back.
			int i = 0;
			for (i = 0; i < Data.RecordList.Count; i++)
			{
				if (Data.RecordList[i].nId > Record.nId)
				{
					Data.RecordList.Insert(i, Record);
					return;
				}
				else if (Data.RecordList[i].nId == Record.nId)
				{
					return;
				}
			}
			Data.RecordList.Insert(i, Record);
		}
		/// <summary>
		/// Keeps m_ChangedData ordered by grade and then sample index: the scan stops at the first
		/// entry past Record1's key, which is where a new entry is inserted, while an entry with
		/// the same key absorbs both records. Record1 is the version already held in the grade list
		/// and Record2 the new arrival; both pass through InsertToList, so each version appears
		/// once.
		/// </summary>
		private void AppendToChangedList(JyRecordStruct Record1,JyRecordStruct Record2)
		{
			int i = 0;
			for (i = 0; i < m_ChangedData.Count; i++)
			{
				if (m_ChangedData[i].nGrade > Record1.nGrade)
				{
					break;
				}
				else if (m_ChangedData[i].nGrade == Record1.nGrade && m_ChangedData[i].nIndex > Record1.nIndex)
				{
					break;
				}
				else if (m_ChangedData[i].nGrade == Record1.nGrade && m_ChangedData[i].nIndex == Record1.nIndex)
				{
					JyChangedRecordStruct Data = m_ChangedData[i];
					InsertToList(ref Data, Record1);
					InsertToList(ref Data, Record2);
					m_ChangedData[i] = Data;
					return;
				}
			}
			JyChangedRecordStruct Data2 = new JyChangedRecordStruct();
			Data2.nGrade = Record1.nGrade;
			Data2.nIndex = Record1.nIndex;
			Data2.RecordList = new List<JyRecordStruct>();
			InsertToList(ref Data2, Record1);
			InsertToList(ref Data2, Record2);
			m_ChangedData.Insert(i, Data2);
		}
		/// <summary>
		/// Merges one record into m_JyData, keeping grades by nGrade and records by nIndex in
		/// ascending order. A record whose grade and index are already present is sent to the
		/// change list with the held one, and replaces it only if its nId is larger, so with ids 5
		/// and 8 for one sample the 8 stays whichever arrives first. Otherwise it is inserted
		/// before the first record with a larger index, or appended.
		/// </summary>
		private void AppendToList(JyRecordStruct Record)
		{
			bool flag = false;
			int i = 0;
			for (i = 0; i < m_JyData.Count; i++)
			{
				JyGradeStruct Grade = m_JyData[i];
				if (Grade.nGrade == Record.nGrade)
				{
					for (int j = 0; j < Grade.RecordList.Count; j++)
					{
						JyRecordStruct oldRecord = Grade.RecordList[j];
						if (oldRecord.nIndex == Record.nIndex)
						{
							AppendToChangedList(oldRecord, Record); // 修改后的数据
							if (oldRecord.nId < Record.nId)
							{
								Grade.RecordList[j] = Record;
								m_JyData[i] = Grade;
							}
							flag = true;
							break;
						}
						else if (oldRecord.nIndex > Record.nIndex)
						{
							Grade.RecordList.Insert(j, Record);
							m_JyData[i] = Grade;
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						Grade.RecordList.Add(Record);
						m_JyData[i] = Grade;
						flag = true;
					}
					// Once the matching grade has been handled, flag is always true, so no new
					// grade is created below.
					break;
				}
				else if (Grade.nGrade > Record.nGrade)
				{
					// Grades are ascending, so a larger grade means this one is missing and i is
					// already its insert position.
					break;
				}
			}
			if (!flag)
			{
				// A new grade takes its direction and theoretical load from the first record that
				// arrives for it; later records of that grade do not change them.
				JyGradeStruct Grade2 = new JyGradeStruct();
				Grade2.RecordList = new List<JyRecordStruct>();
				Grade2.nGrade = Record.nGrade;
				Grade2.nDirect = Record.nDirect;
				Grade2.fQGrade = Record.fQGrade;
				Grade2.RecordList.Insert(0, Record);
				m_JyData.Insert(i, Grade2);
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 把DataTable转化为可以绘图的记录集
		private void MakeJyData(DataTable DbfData)
		{
			// Reads every row into a record and merges it, then runs a summary pass over the
			// sorted grades. Columns are cast directly, so Grade and LoadDirect must be byte,
			// SampleCount and TimeCount short, Id int and the load columns float; any other type
			// stops the read with an exception that carries the original message.
			DataTableReader dr = DbfData.CreateDataReader();
			JyRecordStruct temp;
			while (dr.Read())
			{
				temp = new JyRecordStruct();
				try
				{
					temp.fS = new float?[12];
					temp.fUpS = new float?[12];
					temp.nGrade = (byte)dr["Grade"];//	加载级数（从0开始）
					temp.nIndex = (short)dr["SampleCount"];//	采样次数（从1开始）
					temp.SampleTime = (DateTime)dr["SampleTime"];//	采样时间（上传获得的数据以上传时间为初始值）
					temp.fQGrade = (float)dr["Loading"];//	加载等级（理论荷载，先用负数，转换坐标时使用的是绝对值）
					temp.nDirect = (byte)dr["LoadDirect"];//	加载方向（0表示卸载，1表示加载，IsGroundTest("RealPress有效")为真时加载方向取反）
					temp.nTimeCount = (short)dr["TimeCount"];//	采样时间（累计时间，单位：分钟，最小值1）
					temp.fQ = (float)dr["RealLoading"];//	实测荷载（kN，先用负数，转换坐标时使用的是绝对值）
					// A DBNull or non-float value becomes null instead of throwing; the same test
					// is used for each displacement channel below.
					temp.fP = dr["RealPress"] is float ? (float?)dr["RealPress"] : null;//	压力传感器读数（实地试验为0，单位：MPa，先用负数）
					temp.fSAverage = (float)dr["SAverage"];
					temp.nId = (int)dr["Id"];
					temp.CreateTime = (DateTime)dr["CreateTime"];
					// The first sample of grade 0 is treated as time 0 whatever its TimeCount
					// says, so it enters LoadTimeList as a zero time and Slgt skips it.
					if (temp.nGrade == 0 && temp.nIndex == 1)
					{
						temp.nTimeCount = 0;
					}
					for (int i = 0; i < 12; i++)
					{
						// One record without a value on a channel marks that channel absent for
						// the whole document.
						temp.fS[i] = dr[string.Format("S{0:D}", i + 1)] is float ? (float?)dr[string.Format("S{0:D}", i + 1)] : null;
						if (!temp.fS[i].HasValue)
						{
							m_JyDataInfo.SensorDown[i] = false;
						}
					}
					// With no up-channel values the up average stays 0.
					temp.fUpSAverage = 0;
					int ucount = 0;
					try
					{
						// Reading U1 throws when the table has no up columns; the catch below then
						// leaves every up value null and the record is still kept.
						object uObj = dr["U1"];
						for (int i = 0; i < 12; i++)
						{
							temp.fUpS[i] = dr[string.Format("U{0:D}", i + 1)] is float ? (float?)dr[string.Format("U{0:D}", i + 1)] : null;
							if (temp.fUpS[i].HasValue)
							{
								m_JyDataInfo.SensorUp[i] = true;
								temp.fUpSAverage += temp.fUpS[i].Value;
								ucount++;
							}
						}
						if (ucount > 0)
						{
							// Averages only the channels that have values; e.g. 1.2 and 1.6 on two
							// channels give 1.4.
							temp.fUpSAverage = temp.fUpSAverage / ucount;
						}
					}
					catch
					{
						for (int i = 0; i < 12; i++)
						{
							temp.fUpS[i] = null;
						}
					}
				}
				catch (Exception error)
				{
					throw new Exception("选中的记录集有错误或者类型不符！\r\n" + error.Message);
				}
				// Merging happens outside the try, so only conversion errors receive the wrapped
				// message.
				AppendToList(temp);
			}
			// 计算静载数据信息
			short nGraderTime = 0;
			// fs and fs2 carry the previous grade's final down and up averages; both start at 0,
			// so the first grade's increment equals its own final value.
			float fs = 0, fs2 = 0;
			// A count of -1 means no unloading grade has been met yet; nMaxTime starts at the
			// lowest short so the first grade sets it.
			short nLoadGradeCount = -1, nMaxTime = short.MinValue;
			float fSMin = +float.MaxValue, fSMax = float.MinValue, fUpSMin = +float.MaxValue, fUpSMax = float.MinValue, qMax = float.MinValue;
			for (int i = 0; i < m_JyData.Count; i++)
			{
				JyGradeStruct curGrade = m_JyData[i];
				// The record with the highest sample index stands for the grade; a grade always
				// holds at least one record because AppendToList creates it with one.
				JyRecordStruct record = curGrade.RecordList[curGrade.RecordList.Count - 1];
				curGrade.nTime = record.nTimeCount;
				// Example: grades whose last TimeCounts are 120 and 90 get cumulative times of 120
				// and 210.
				curGrade.nTotalTime = (short)(nGraderTime + record.nTimeCount);
				curGrade.fSEnd = record.fSAverage;
				// Example: final averages of 0.5 and then 1.8 give increments of 0.5 and 1.3.
				curGrade.fSInGrade = curGrade.fSEnd - fs;
				curGrade.fSUpEnd = record.fUpSAverage;
				curGrade.fSUpInGrade = curGrade.fSUpEnd - fs2;
				m_JyData[i] = curGrade;
				nGraderTime = curGrade.nTotalTime;
				fs = curGrade.fSEnd;
				fs2 = curGrade.fSUpEnd;
				// Only the first grade whose direction is not 1 fixes the count; a later grade
				// with direction 1 still falls on the unloading side.
				if (nLoadGradeCount == -1 && curGrade.nDirect != 1) nLoadGradeCount = (short)i;
				nMaxTime = Math.Max(curGrade.nTime, nMaxTime);
				// Extremes come from every record, not only the grade ends, so a dip inside a
				// grade still moves fSMin.
				for (int j = 0; j < curGrade.RecordList.Count; j++)
				{
					record = curGrade.RecordList[j];
					fSMin = Math.Min(record.fSAverage, fSMin);
					fSMax = Math.Max(record.fSAverage, fSMax);
					fUpSMin = Math.Min(record.fUpSAverage, fUpSMin);
					fUpSMax = Math.Max(record.fUpSAverage, fUpSMax);
				}
				qMax = Math.Max(curGrade.fQGrade, qMax);
			}
			// With no records the summary keeps the zeros from InitData, and the report, image and
			// export methods check nGradeCount or nLoadGradeCount before indexing grades.
			if (m_JyData.Count > 0)
			{
				m_JyDataInfo.nGradeCount = (short)m_JyData.Count;
				// With no unloading grade every grade is a load grade and nUnloadGradeCount
				// becomes 0.
				m_JyDataInfo.nLoadGradeCount = nLoadGradeCount >= 0 ? nLoadGradeCount : (short)m_JyData.Count;
				m_JyDataInfo.nUnloadGradeCount = (short)(m_JyDataInfo.nGradeCount - m_JyDataInfo.nLoadGradeCount);
				m_JyDataInfo.nGradeTimeMax = nMaxTime;
				m_JyDataInfo.fSMin = fSMin;
				m_JyDataInfo.fSMax = fSMax;
				m_JyDataInfo.fUpSMin = fUpSMin;
				m_JyDataInfo.fUpSMax = fUpSMax;
				m_JyDataInfo.fQMax = qMax;
				// Collects distinct TimeCount values of the load grades by linear search and sorts
				// them; e.g. grades with times 0, 5, 15 and 5, 15, 30 give 0, 5, 15, 30.
				for (int i = 0; i < m_JyDataInfo.nLoadGradeCount; i++)
				{
					JyGradeStruct Grade = m_JyData[i];
					for (int j = 0; j < Grade.RecordList.Count; j++)
					{
						bool bFind = false;
						foreach (short time in m_JyDataInfo.LoadTimeList)
						{
							if (time == Grade.RecordList[j].nTimeCount)
							{
								bFind = true;
								break;
							}
						}
						if (!bFind)
						{
							m_JyDataInfo.LoadTimeList.Add(Grade.RecordList[j].nTimeCount);
						}
					}
				}
				m_JyDataInfo.LoadTimeList.Sort();
				// The same collection for unloading grades, which start at index nLoadGradeCount.
				for (int j = m_JyDataInfo.nLoadGradeCount; j < m_JyData.Count; j++) // 卸载记录
				{
					JyGradeStruct Grade = m_JyData[j];
					for (int k = 0; k < Grade.RecordList.Count; k++)
					{
						bool bFind = false;
						foreach (short time in m_JyDataInfo.UnloadTimeList)
						{
							if (time == Grade.RecordList[k].nTimeCount)
							{
								bFind = true;
								break;
							}
						}
						if (!bFind)
						{
							m_JyDataInfo.UnloadTimeList.Add(Grade.RecordList[k].nTimeCount);
						}
					}
				}
				m_JyDataInfo.UnloadTimeList.Sort();
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 构造函数
		public JyDoc(DataTable dbfData)	// 通过DataTable构造
		{
			// Any up channel that received a value in MakeJyData makes the document report that it
			// includes up-channel data.
			InitData();
			MakeJyData(dbfData);
			for (int i = 0; i < m_JyDataInfo.SensorUp.Length; i++)
			{
				if (m_JyDataInfo.SensorUp[i])
				{
					m_bIncludeUpChannel = true;
					break;
				}
			}
		}
		/// <summary>
		/// The base constructor loads the rows first; the fields below are then assigned directly
		/// rather than through the IsGroundTest and BoardArea properties, so the loads already read
		/// are not divided by the area here. Nothing is read when there are no grades or no row.
		/// </summary>
		public JyDoc(DataTable dbfData, DataRow basicInfo)	// 通过DataTable构造（IsGroundTest自动处理）
			: this(dbfData)
		{
			if (m_JyDataInfo.nGradeCount > 0 && basicInfo != null)
			{
				try
				{
					// The identity fields are copied only when the creator name equals this exact
					// literal; a missing column in the row clears all four.
					if (basicInfo["CreaterName"].ToString().CompareTo("fenlerio") == 0)
					{
						m_strMachineId = basicInfo["MachineID"].ToString();
						m_strSerialNo = basicInfo["SerialNo"].ToString();
						m_strPileNo = basicInfo["PileNo"].ToString();
						m_strSourceParam = basicInfo["SourceParam"].ToString();
					}
				}
				catch
				{
					m_strMachineId = string.Empty;
					m_strSerialNo = string.Empty;
					m_strPileNo = string.Empty;
					m_strSourceParam = string.Empty;
				}
				try
				{
					// IsGroundTest must be stored as a byte and BoardArea as a float; any cast
					// failure resets both to their defaults.
					m_bIsGroundTest = (byte)basicInfo["IsGroundTest"] == 1;
					m_fBoardArea = (float)basicInfo["BoardArea"];
				}
				catch
				{
					m_bIsGroundTest = false;
					m_fBoardArea = 1.0f;
				}
			}
		}
		/// <summary>
		/// Builds a detail table in the layout MakeJyData reads from two grids: column 0 holds the
		/// minutes as int values and each further column is one grade whose caption starts with its
		/// load. A missing load grid, one without rows, or one with only the time column leaves an
		/// empty document.
		/// </summary>
		public JyDoc(DataTable loadData, DataTable unloadData)	// 通过DataTable构造(加载数据和卸载数据分别指定)
		{
			InitData();
			if (loadData == null || loadData.Rows.Count == 0 || loadData.Columns.Count <= 1) return;
			// The rows below are filled by column position, so this order matters: 0 Id, 2
			// SampleTime, 3 LoadDirect, 4 Grade, 5 SampleCount, 6 TimeCount, 7 Loading, 8
			// RealLoading, 10 to 21 S1 to S12, 22 SAverage, 23 CreateTime, 24 CreaterName, and U1
			// to U12 from 25.
			DataTable JyData = new DataTable();		// 静载试验数据明细表结构
			JyData.Columns.Add("Id", typeof(int));							// 系统自己分配的ID
			JyData.Columns.Add("BasicInfoId", typeof(int));					// 这个ID在现在的平台中不使用
			JyData.Columns.Add("SampleTime", typeof(DateTime));				// 采样时间
			JyData.Columns.Add("LoadDirect", typeof(Byte));					// 1加0卸
			JyData.Columns.Add("Grade", typeof(Byte));						// 级数
			JyData.Columns.Add("SampleCount", typeof(short));				// 同一级中第几次采样
			JyData.Columns.Add("TimeCount", typeof(short));					// 加荷（卸载）时间计数，以分钟计
			JyData.Columns.Add("Loading", typeof(float));					// 理论荷载kN
			JyData.Columns.Add("RealLoading", typeof(float));				// 压力传感器换算实时荷载kN
			JyData.Columns.Add("RealPress", typeof(float));					// 压力传感器读数，MPa
			for (int i = 0; i < 12; i++)
			{
				JyData.Columns.Add(string.Format("S{0}", i + 1), typeof(float));
			}
			JyData.Columns.Add("SAverage", typeof(float));
			JyData.Columns.Add("CreateTime", typeof(DateTime));				// 采集时间
			JyData.Columns.Add("CreaterName", typeof(string));
			for (int i = 0; i < 12; i++)
			{
				JyData.Columns.Add(string.Format("U{0}", i + 1), typeof(float));
			}

			// Sample times are built from the current clock: each grade starts at the time of the
			// previous grade's last non-empty cell and adds the row's minutes.
			DateTime loadTime = DateTime.Now;
			int nId = 0;
			for (int i = 1; i < loadData.Columns.Count; i++)
			{
				string strLoad = loadData.Columns[i].Caption;
				// Text from '(' on is dropped, so a caption such as "400(2)", which MakeLoadTable
				// writes for a repeated load, reads back as 400. float.Parse uses the current
				// culture and throws on any caption that is not a number.
				int index = strLoad.IndexOf('(');
				if (index != -1)
				{
					strLoad = strLoad.Substring(0, index).Trim();
				}
				float fLoad = float.Parse(strLoad);
				DateTime loadTime2 = loadTime;
				for (int j = 0; j < loadData.Rows.Count; j++)
				{
					// Empty cells are skipped, but the sample index still comes from the row
					// number, so indices within a grade can have gaps.
					if (loadData.Rows[j].IsNull(i)) continue;
					int nTime = (int)loadData.Rows[j][0];
					loadTime = loadTime2.Add(TimeSpan.FromMinutes(nTime));
					nId++;
					DataRow Row = JyData.NewRow();
					Row[0] = nId;
					Row[1] = 1;
					Row[2] = loadTime;
					Row[3] = 1;
					// The grade number is the column position, 0 for column 1.
					Row[4] = i - 1;
					Row[5] = j + 1;
					Row[6] = (short)nTime;
					Row[7] = fLoad;
					Row[8] = fLoad;
					// Each cell supplies a single displacement, stored in S1 and copied to
					// SAverage, so MakeJyData marks channels 2 to 12 absent.
					Row[10] = loadData.Rows[j][i];
                    Row[22] = Row[10];
					Row[23] = loadTime;
					Row[24] = "fenlerio";
					JyData.Rows.Add(Row);
				}
			}
			if (unloadData != null && unloadData.Rows.Count > 0 && unloadData.Columns.Count > 1)
			{
				// Unloading grades are numbered after the last loading column; e.g. 8 load columns
				// make the first unloading column grade 8.
				int loadColumnCount = loadData.Columns.Count - 1;
				for (int i = 1; i < unloadData.Columns.Count; i++)
				{
					string strLoad = unloadData.Columns[i].Caption;
					int index = strLoad.IndexOf('(');
					if (index != -1)
					{
						strLoad = strLoad.Substring(0, index).Trim();
					}
					float fLoad = float.Parse(strLoad);
					// loadTime carries on from the last loading sample, so unloading times follow
					// the loading ones.
					DateTime loadTime2 = loadTime;
					for (int j = 0; j < unloadData.Rows.Count; j++)
					{
						if (unloadData.Rows[j].IsNull(i)) continue;
						int nTime = (int)unloadData.Rows[j][0];
						loadTime = loadTime2.Add(TimeSpan.FromMinutes(nTime));
						nId++;
						DataRow Row = JyData.NewRow();
						Row[0] = nId;
						Row[1] = 1;
						Row[2] = loadTime;
						Row[3] = (byte)0; // 0是卸载，1是加载
						Row[4] = (byte)(loadColumnCount + i - 1);
						Row[5] = j + 1;
						Row[6] = (short)nTime;
						Row[7] = fLoad;
						Row[8] = fLoad;
						Row[10] = unloadData.Rows[j][i];
                        Row[22] = Row[10];
						Row[23] = loadTime;
						Row[24] = "fenlerio";
						JyData.Rows.Add(Row);
					}
				}
			}
			// From here grades, summary info and sensor flags are derived exactly as for a
			// database table.
			MakeJyData(JyData);
			for (int i = 0; i < m_JyDataInfo.SensorUp.Length; i++)
			{
				if (m_JyDataInfo.SensorUp[i])
				{
					m_bIncludeUpChannel = true;
					break;
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 文件信息
		public string GetJyFileFiveS()
		{
			// Walks load grades from index 3, comparing each settlement increment with the
			// previous grade's; a pair is reported as "index,previous,current;" when the previous
			// increment is 0 or less or the current one is at least five times it. Example: 2.00
			// then 10.50 gives "3,2.00,10.50;". Fewer than 3 load grades give an empty string.
			StringBuilder ret = new StringBuilder();
			if (m_JyDataInfo.nLoadGradeCount >= 3)
			{
				float f2 = m_JyData[2].fSInGrade;
				for (int i = 3; i < m_JyDataInfo.nLoadGradeCount; i++)
				{
					float f3 = m_JyData[i].fSInGrade;
					if (f2 <= 0 || f3 >= 5.0f * f2)
					{
						ret.Append(i + "," + f2.ToString("f2") + "," + f3.ToString("f2") + ";");
					}
					f2 = f3;
				}
			}
			return ret.ToString();
		}
		/// <summary>
		/// Reports "-1,minimum;" first when the smallest average displacement is below 0.001, then
		/// "index,increment;" for each load grade whose increment is below 0.001, so a zero
		/// increment is listed too.
		/// </summary>
		public string GetNegativeS()
		{
			StringBuilder ret = new StringBuilder();
			if (m_JyDataInfo.fSMin < 0.001f)
			{
				ret.Append("-1," + m_JyDataInfo.fSMin.ToString("f2") + ";");
			}
			for (int i = 0; i < m_JyDataInfo.nLoadGradeCount; i++)
			{
				if (m_JyData[i].fSInGrade < 0.001f)
				{
					ret.Append(i + "," + m_JyData[i].fSInGrade.ToString("f2") + ";");
				}
			}
			return ret.ToString();
		}
		/// <summary>
		/// For each record, compares the clock minutes since the previous record, taken across
		/// grades, with the difference of TimeCount values within the grade. A row is added when
		/// the clock gap exceeds the expected gap by more than 1 minute or falls short of it.
		/// Example: TimeCount 5 then 15 sampled 12 minutes apart gives 12 &gt; 11, so a row with
		/// expected 10 and actual 12.
		/// </summary>
		public DataTable GetAbnormalTimeCount()
		{
			DataTable Data = new DataTable("TimeCountTable");
			Data.Columns.Add("荷载级别", typeof(int));
			Data.Columns.Add("理论荷载", typeof(float));
			Data.Columns.Add("记录次数", typeof(int));
			Data.Columns.Add("理论间隔", typeof(int));
			Data.Columns.Add("实际间隔", typeof(int));
			DataRow dr;
			DateTime time = DateTime.MaxValue;
			int nTimeCount = -1;
			for (int i = 0; i < m_JyData.Count; i++)
			{
				JyGradeStruct grade = m_JyData[i];
				// TimeCount restarts per grade, so a grade's first record expects 0 minutes while
				// its clock gap is measured from the previous grade's last sample; that record is
				// listed when the gap exceeds 1 minute.
				nTimeCount = -1;
				for (int j = 0; j < grade.RecordList.Count; j++)
				{
					JyRecordStruct record = grade.RecordList[j];
					// Adding 0.001 before truncating keeps a gap such as 11.9999 minutes from
					// becoming 11.
					int tickCount = (time == DateTime.MaxValue) ? 0 : (int)((record.SampleTime - time).TotalMinutes + 0.001);
					int cnt = (nTimeCount == -1) ? 0 : record.nTimeCount - nTimeCount;
					if (((tickCount > cnt + 1) || (tickCount < cnt)))
					{
						dr = Data.NewRow();
						// Level numbers start at 0 when the first grade has zero load and at 1
						// otherwise; the gather and source tables use the same rule.
						dr[0] = (m_JyData[0].fQGrade < 0.001f) ? i : i + 1;
						// In ground-test mode this multiplies the area back in, so the column
						// shows the load as it was read.
						dr[1] = m_bIsGroundTest ? record.fQGrade * m_fBoardArea : record.fQGrade;
						dr[2] = j + 1;
						dr[3] = cnt;
						dr[4] = tickCount;
						Data.Rows.Add(dr);
					}
					time = record.SampleTime;
					nTimeCount = record.nTimeCount;
				}
			}
			return Data;
		}
		/// <summary>
		/// Fills and returns the status fields from the summary info. IsFiveS uses the increment
		/// test of GetJyFileFiveS but only when the largest settlement exceeds 40; RecordCount
		/// counts the records kept in the grades, not replaced versions; IsModifyData is 1 when any
		/// sample arrived more than once.
		/// </summary>
		public JyFileStatus GetJyFileStatus()
		{
			m_JyFileStatus.MaxS = m_JyDataInfo.fSMax;
			// This is the largest theoretical grade load, divided by the area while ground-test
			// mode is on.
			m_JyFileStatus.RealMaxLoad = m_JyDataInfo.fQMax;
			m_JyFileStatus.IsNegativeS = (m_JyDataInfo.fSMin >= 0) ? (short)0 : (short)1;
			// Without a load grade, or any grade, the last times keep their defaults.
			if (m_JyDataInfo.nLoadGradeCount > 0)
				m_JyFileStatus.LastLoadTime = m_JyData[m_JyDataInfo.nLoadGradeCount - 1].RecordList[m_JyData[m_JyDataInfo.nLoadGradeCount - 1].RecordList.Count - 1].CreateTime;
			if (m_JyDataInfo.nUnloadGradeCount > 0)
			{
				// The unload time is the creation time of the first record in the first unloading
				// grade.
				m_JyFileStatus.UnLoadTime = m_JyData[m_JyDataInfo.nLoadGradeCount].RecordList[0].CreateTime;
			}
			else
			{
				m_JyFileStatus.UnLoadTime = DateTime.Parse("1900-1-1");
			}
			m_JyFileStatus.IsUnLoad = (m_JyDataInfo.nUnloadGradeCount > 0) ? ((short)1) : ((short)0);
			// Requires at least one unloading grade and a last grade whose theoretical load is
			// exactly 0.
			m_JyFileStatus.IsUnLoadZero = ((m_JyDataInfo.nUnloadGradeCount > 0 && m_JyData[m_JyDataInfo.nGradeCount - 1].fQGrade == 0) ? ((short)1) : ((short)0));
			if (m_JyDataInfo.nGradeCount > 0)
				m_JyFileStatus.LastTime = m_JyData[m_JyDataInfo.nGradeCount - 1].RecordList[m_JyData[m_JyDataInfo.nGradeCount - 1].RecordList.Count - 1].CreateTime;
			short flag = 0;
			if (m_JyDataInfo.fSMax > 40.0f && m_JyDataInfo.nLoadGradeCount >= 3)
			{
				float f2 = m_JyData[2].fSInGrade;
				for (int i = 3; i < m_JyDataInfo.nLoadGradeCount; i++)
				{
					float f3 = m_JyData[i].fSInGrade;
					if (f2 <= 0f || f3 >= 5.0f * f2)
					{
						flag = 1;
						break;
					}
					f2 = f3;
				}
			}
			m_JyFileStatus.IsFiveS = flag;
			int count = 0;
			for (int i = 0; i < m_JyData.Count; i++)
			{
				count += m_JyData[i].RecordList.Count;
			}
			m_JyFileStatus.RecordCount = count;
			m_JyFileStatus.IsModifyData = (m_ChangedData.Count > 0) ? ((short)1) : ((short)0);
			return m_JyFileStatus;
		}
		// 生成曲线图
		public byte[] MakeQsImage()
		{
			// Draws the curve on a bitmap of the document's image size and returns it as GIF
			// bytes. Ground-test mode switches titles to pressure units; otherwise uplift mode
			// sets IsUp, which flips the axes; with neither, the titles set by the Qs constructor
			// stay.
			using (Bitmap Image = new Bitmap(m_nImageWidth, m_nImageHeight))
			{
				// The capacity is only a starting size; the stream grows as the GIF is written.
				using (MemoryStream Stream = new MemoryStream(m_nImageWidth * m_nImageHeight + 1024))
				{
					Qs Qs = new Qs(this);
					if (m_bIsGroundTest)
					{
						Qs.Title = "p-s 曲线";
						Qs.strScaleX = "p (kPa)";
						Qs.strScaleY = "s (mm)";
					}
					else if (m_bIsUp)
					{
						Qs.IsUp = true;
						Qs.Title = "U-δ 曲线";
						Qs.strScaleX = "U (kN)";
						Qs.strScaleY = "δ (mm)";
					}
					Graphics g = Graphics.FromImage(Image);
					Qs.OnDraw(g);
					// ToArray returns everything written whatever the stream position is.
					Image.Save(Stream, System.Drawing.Imaging.ImageFormat.Gif);
					byte[] pResult = Stream.ToArray();
					g.Dispose();
					Stream.Close();
					Stream.Dispose();
					Image.Dispose();
					return pResult;
				}
			}
		}
		/// <summary>
		/// Follows MakeQsImage with the settlement-versus-log-time chart, which plots load grades
		/// only.
		/// </summary>
		public byte[] MakeSlgtImage()
		{
			using (Bitmap Image = new Bitmap(m_nImageWidth, m_nImageHeight))
			{
				using (MemoryStream Stream = new MemoryStream(m_nImageWidth * m_nImageHeight + 1024))
				{
					Slgt Slgt = new Slgt(this);
					if (m_bIsGroundTest)
					{
						Slgt.Title = "s-lgt 曲线";
						Slgt.strScaleX = "t (min)";
						Slgt.strScaleY = "s (mm)";
					}
					else if (m_bIsUp)
					{
						Slgt.IsUp = true;
						Slgt.Title = "δ-lgt 曲线";
						Slgt.strScaleX = "t (min)";
						Slgt.strScaleY = "δ (mm)";
					}
					Graphics g = Graphics.FromImage(Image);
					Slgt.OnDraw(g);
					Image.Save(Stream, System.Drawing.Imaging.ImageFormat.Gif);
					byte[] pResult = Stream.ToArray();
					g.Dispose();
					Stream.Close();
					Stream.Dispose();
					Image.Dispose();
					return pResult;
				}
			}
		}
		/// <summary>
		/// Follows MakeQsImage with the settlement-versus-log-load chart, which plots load grades
		/// only.
		/// </summary>
		public byte[] MakeSlgQImage()
		{
			using (Bitmap Image = new Bitmap(m_nImageWidth, m_nImageHeight))
			{
				using (MemoryStream Stream = new MemoryStream(m_nImageWidth * m_nImageHeight + 1024))
				{
					SlgQ SlgQ = new SlgQ(this);
					if (m_bIsGroundTest)
					{
						SlgQ.Title = "s-lgp 曲线";
						SlgQ.strScaleX = "p (kPa)";
						SlgQ.strScaleY = "s (mm)";
					}
					else if (m_bIsUp)
					{
						SlgQ.IsUp = true;
						SlgQ.Title = "δ-lgU 曲线";
						SlgQ.strScaleX = "U (kN)";
						SlgQ.strScaleY = "δ (mm)";
					}
					Graphics g = Graphics.FromImage(Image);
					SlgQ.OnDraw(g);
					Image.Save(Stream, System.Drawing.Imaging.ImageFormat.Gif);
					byte[] pResult = Stream.ToArray();
					g.Dispose();
					Stream.Close();
					Stream.Dispose();
					Image.Dispose();
					return pResult;
				}
			}
		}
		// 生成分析报表数据
		public DataTable MakeGatherTable()
		{
			// One row per grade with its load, own and cumulative duration, and the down-channel
			// increment and final average. Columns 4 and 5 hold down data even when their headers
			// say uplift; the up-channel pair is added only when drawing of up channels is
			// requested and the data contains them.
			DataTable dt = new DataTable("GatherTable");	// 分析报表数据
			dt.Columns.Add("序号", typeof(int));
			dt.Columns.Add("荷载", typeof(float));
			dt.Columns.Add("本级历时", typeof(int));
			dt.Columns.Add("累计历时", typeof(int));
			if (m_bIsUp)
			{
				dt.Columns.Add("本级上拔", typeof(float));
				dt.Columns.Add("累计上拔", typeof(float));
			}
			else
			{
				dt.Columns.Add("本级沉降", typeof(float));
				dt.Columns.Add("累计沉降", typeof(float));
			}
			if (m_bIsDrawUpChannel && m_bIncludeUpChannel)
			{
				// An uplift curve already names its own pair 上拔, so the up channels take ↑.
				string upMark = m_bIsUp ? "↑" : "";
				dt.Columns.Add("本级上拔" + upMark, typeof(float));
				dt.Columns.Add("累计上拔" + upMark, typeof(float));
			}
			for (int i = 0; i < m_JyData.Count; i++)
			{
				DataRow dr = dt.NewRow();
				// Same level numbering as GetAbnormalTimeCount.
				dr[0] = (m_JyData[0].fQGrade < 0.001f) ? i : i + 1;
				dr[1] = m_JyData[i].fQGrade;
				dr[2] = m_JyData[i].nTime;
				dr[3] = m_JyData[i].nTotalTime;
				dr[4] = m_JyData[i].fSInGrade;
				dr[5] = m_JyData[i].fSEnd;
				if (m_bIsDrawUpChannel && m_bIncludeUpChannel)
				{
					dr[6] = m_JyData[i].fSUpInGrade;
					dr[7] = m_JyData[i].fSUpEnd;
				}
				dt.Rows.Add(dr);
			}
			return dt;
		}
		// 生成记录数据
		public DataTable MakeSourceTable()
		{
			// One row per kept record, in grade and then index order. Displacement columns exist
			// only for channels flagged in the sensor arrays, named by channel number with a down
			// or up arrow, and a cell stays DBNull where the record has no value.
			DataTable dt = new DataTable("SourceTable");	// 记录数据
			dt.Columns.Add("荷载级别", typeof(int));
			dt.Columns.Add("理论荷载", typeof(float));
			dt.Columns.Add("实测荷载", typeof(float));
			dt.Columns.Add("实测油压", typeof(float));
			dt.Columns.Add("记录时间", typeof(DateTime));
			dt.Columns.Add("实际间隔", typeof(int));
			dt.Columns.Add("上传时间", typeof(DateTime));
			for (int i = 0; i < 12; i++)
			{
				if (m_JyDataInfo.SensorDown[i])
				{
					dt.Columns.Add(string.Format("位移通道{0:D}↓", i + 1), typeof(float));
				}
				if (m_JyDataInfo.SensorUp[i])
				{
					dt.Columns.Add(string.Format("位移通道{0:D}↑", i + 1), typeof(float));
				}
			}
			dt.Columns.Add("平均位移", typeof(float));
			dt.Columns.Add("原始ID", typeof(int));
			DataRow dr;
			DateTime time = DateTime.MaxValue;
			for (int i = 0; i < m_JyData.Count; i++)
			{
				JyGradeStruct grade = m_JyData[i];
				for (int j = 0; j < grade.RecordList.Count; j++)
				{
					JyRecordStruct record = grade.RecordList[j];
					dr = dt.NewRow();
					dr[0] = (m_JyData[0].fQGrade < 0.001f) ? i : i + 1;
					// In ground-test mode the area is multiplied back in, as in
					// GetAbnormalTimeCount.
					dr[1] = m_bIsGroundTest ? record.fQGrade * m_fBoardArea : record.fQGrade;
					dr[2] = record.fQ;
					if (record.fP.HasValue)
					{
						// Without a pressure reading the cell stays DBNull.
						dr[3] = record.fP;
					}
					dr[4] = record.SampleTime;
					// Minutes since the previous record, carried across grade boundaries; 0 for
					// the first record.
					dr[5] = (time == DateTime.MaxValue) ? 0 : (int)((record.SampleTime - time).TotalMinutes + 0.001);
					dr[6] = record.CreateTime;
					for (int k = 0; k < 12; k++)
					{
						if (m_JyDataInfo.SensorDown[k] && record.fS[k].HasValue)
						{
							dr[string.Format("位移通道{0:D}↓", k + 1)] = record.fS[k];
						}
						if (m_JyDataInfo.SensorUp[k] && record.fUpS[k].HasValue)
						{
							dr[string.Format("位移通道{0:D}↑", k + 1)] = record.fUpS[k];
						}
					}
					dr["平均位移"] = record.fSAverage;
					dr["原始ID"] = record.nId;
					dt.Rows.Add(dr);
					time = record.SampleTime;
				}
			}
			return dt;
		}
		// 生成加载记录数据
		public DataTable MakeLoadTable()
		{
			// A matrix of load grades: one row per distinct load time, one column per load grade,
			// each cell the average displacement of the first record in that grade with that time,
			// and DBNull where none has it.
			DataTable dt = new DataTable("LoadTable");	// 加载记录数据
			dt.Columns.Add("时间", typeof(int));
			for (int i = 0; i < m_JyDataInfo.nLoadGradeCount; i++)
			{
				// A load already used as a column name gets a "(n)" suffix with the lowest free n
				// from 2, so loads 400, 400, 400 give "400", "400(2)" and "400(3)"; the two-grid
				// constructor strips such suffixes off again.
				if (dt.Columns.Contains(string.Format("{0:F0}", m_JyData[i].fQGrade)))
				{
					for (int j = 2; j < Int32.MaxValue; j++)
					{
						if (!dt.Columns.Contains(string.Format("{0:F0}({1:D})", m_JyData[i].fQGrade, j)))
						{
							dt.Columns.Add(string.Format("{0:F0}({1:D})", m_JyData[i].fQGrade, j), typeof(float));
							break;
						}
					}
				}
				else
				{
					dt.Columns.Add(string.Format("{0:F0}", m_JyData[i].fQGrade), typeof(float));
				}
			}
			for (int i = 0; i < m_JyDataInfo.LoadTimeList.Count; i++)
			{
				DataRow dr = dt.NewRow();
				dr[0] = (int)m_JyDataInfo.LoadTimeList[i];
				for (int j = 0; j < m_JyDataInfo.nLoadGradeCount; j++)
				{
					JyGradeStruct grade = m_JyData[j];
					for (int k = 0; k < grade.RecordList.Count; k++)
					{
						if (grade.RecordList[k].nTimeCount == m_JyDataInfo.LoadTimeList[i])
						{
							// Columns were added in grade order, so grade j sits in column j + 1.
							dr[j + 1] = grade.RecordList[k].fSAverage;
							break;
						}
					}
				}
				dt.Rows.Add(dr);
			}
			return dt;
		}
		// 生成卸载记录数据
		public DataTable MakeUnloadTable()
		{
			// The same matrix as MakeLoadTable for the unloading grades, which start at index
			// nLoadGradeCount.
			DataTable dt = new DataTable("UnloadTable");    // 卸载记录数据
			dt.Columns.Add("时间", typeof(int));
			for (int i = m_JyDataInfo.nLoadGradeCount; i < m_JyData.Count; i++)
			{
				if (dt.Columns.Contains(string.Format("{0:F0}", m_JyData[i].fQGrade)))
				{
					for (int j = 2; j < Int32.MaxValue; j++)
					{
						if (!dt.Columns.Contains(string.Format("{0:F0}({1:D})", m_JyData[i].fQGrade, j)))
						{
							dt.Columns.Add(string.Format("{0:F0}({1:D})", m_JyData[i].fQGrade, j), typeof(float));
							break;
						}
					}
				}
				else
				{
					dt.Columns.Add(string.Format("{0:F0}", m_JyData[i].fQGrade), typeof(float));
				}
			}
			for (int i = 0; i < m_JyDataInfo.UnloadTimeList.Count; i++)
			{
				DataRow dr = dt.NewRow();
				dr[0] = (int)m_JyDataInfo.UnloadTimeList[i];
				for (int j = m_JyDataInfo.nLoadGradeCount; j < m_JyData.Count; j++)
				{
					JyGradeStruct grade = m_JyData[j];
					for (int k = 0; k < grade.RecordList.Count; k++)
					{
						if (grade.RecordList[k].nTimeCount == m_JyDataInfo.UnloadTimeList[i])
						{
							// Subtracting the load-grade count turns the grade index into its
							// column; e.g. with 8 load grades, grade 9 sits in column 2.
							dr[j - m_JyDataInfo.nLoadGradeCount + 1] = grade.RecordList[k].fSAverage;
							break;
						}
					}
				}
				dt.Rows.Add(dr);
			}
			return dt;
		}
		// 生成被修改的数据
		public DataTable MakeChangeTable()
		{
			// Lists every stored version of each sample that arrived more than once. The group
			// number is the change entry index; within a group the version with the smallest nId
			// is labelled as before the change and all later ones as after it.
			DataTable dt = new DataTable("ChangeTable"); // 被修改的数据
			dt.Columns.Add("组别", typeof(int));
			dt.Columns.Add("状态", typeof(string));
			dt.Columns.Add("理论荷载", typeof(float));
			dt.Columns.Add("实测荷载", typeof(float));
			dt.Columns.Add("实测油压", typeof(float));
			dt.Columns.Add("记录时间", typeof(DateTime));
			for (int i = 0; i < 12; i++)
			{
				if (m_JyDataInfo.SensorDown[i])
				{
					dt.Columns.Add(string.Format("位移通道{0:D}↓", i + 1), typeof(float));
				}
				if (m_JyDataInfo.SensorUp[i])
				{
					dt.Columns.Add(string.Format("位移通道{0:D}↑", i + 1), typeof(float));
				}
			}
			dt.Columns.Add("平均位移", typeof(float));
			dt.Columns.Add("原始ID", typeof(int));
			for (int i = 0; i < m_ChangedData.Count; i++)
			{
				for (int j = 0; j < m_ChangedData[i].RecordList.Count; j++)
				{
					JyRecordStruct record = m_ChangedData[i].RecordList[j];
					DataRow dr = dt.NewRow();
					dr[0] = i;
					dr[1] = (j == 0) ? "修改前" : "修改后";
					dr[2] = m_bIsGroundTest ? record.fQGrade * m_fBoardArea : record.fQGrade;
					dr[3] = record.fQ;
					if (record.fP.HasValue)
					{
						dr[4] = record.fP;
					}
					dr[5] = record.SampleTime;
					for (int k = 0; k < 12; k++)
					{
						if (m_JyDataInfo.SensorDown[k])
						{
							dr[string.Format("位移通道{0:D}↓", k + 1)] = record.fS[k];
						}
						if (m_JyDataInfo.SensorUp[k] && record.fUpS[k].HasValue)
						{
							dr[string.Format("位移通道{0:D}↑", k + 1)] = record.fUpS[k];
						}
					}
					dr["平均位移"] = record.fSAverage;
					dr["原始ID"] = record.nId;
					dt.Rows.Add(dr);
				}
			}
			return dt;
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 生成JYC文件
		public byte[] MakeJycFile()
		{
			// The serial number serves as project name and the stored pile number as pile name.
			return MakeJycFile(m_strSerialNo, m_strPileNo);
		}
		public byte[] MakeJycFile(string projectName)
		{
			return MakeJycFile(projectName, m_strPileNo);
		}
		/// <summary>
		/// Writes the JYC layout: header, parameter block, detail records, source head with source
		/// and change sections (or a zero-filled head), a permanent block and, with source text, a
		/// disk-info block. Each section starts with its total length, which includes the 4-byte
		/// length field itself. No grades give an empty array.
		/// </summary>
		public byte[] MakeJycFile(string projectName, string pileNo)
		{
			if (m_JyDataInfo.nGradeCount <= 0) return new byte[0];
			int recordCount = 0, sourceDataCount = 0, changeDataCount = 0;
			// These extra counts must match what SaveDetailsData writes: one zero record when the
			// first grade has a load, and one time-0 record for each grade whose first sample is
			// not at time 0.
			if (m_JyData[0].fQGrade >= 0.01f) recordCount++;
			for (int i = 0; i < m_JyData.Count; i++)
			{
				recordCount += m_JyData[i].RecordList.Count;
				sourceDataCount += m_JyData[i].RecordList.Count;
				if (m_JyData[i].RecordList[0].nTimeCount != 0) recordCount++;
			}
			for (int i = 0; i < m_ChangedData.Count; i++)
			{
				// SaveChangeData writes three records for each consecutive pair of versions, so
				// three versions of one sample give six.
				changeDataCount += (m_ChangedData[i].RecordList.Count - 1) * 3;
			}
			using (MemoryStream Stream = new MemoryStream(512))
			{
				using (BinaryWriter w = new BinaryWriter(Stream))
				{
					// 文件头
					w.Write(GetBytes("@RS-JYC", 8));
					// 508 is the 4-byte length field plus the 504 bytes that SaveToStream writes.
					w.Write((int)508);	// 试块参数长度
					tagPileParam_JycFile PileParams = new tagPileParam_JycFile(projectName, pileNo, this);
					PileParams.SaveToStream(w);	//试块参数
					// 记录数据
					w.Write(4);	// 盘区参数
					// Each detail record takes 120 bytes: four ints and thirteen doubles.
					w.Write(120 * recordCount + 4); // 数据区
					// 记录数据格式
					SaveDetailsData(w, PileParams);
					// 原始记录数据格式及修改后数据
					w.Write(500);	// 盘区参数
					// Without source text the source head area is written as 496 zero bytes after
					// its 500 length, so the next section still lands where its length says.
					if (string.IsNullOrEmpty(m_strSourceParam))
					{
						w.Write(new byte[496]);
					}
					else
					{
						// SaveSourceHead writes exactly 496 bytes, filling the same area.
						SaveSourceHead(w, sourceDataCount, changeDataCount, PileParams);
						// 原始记录数据
						w.Write(144 * sourceDataCount + 4); // 数据区
						// Each source record takes 144 bytes: a 4-byte time, seven ints and
						// fourteen doubles.
						SaveSourceData(w);
						// 修改后数据
						if (changeDataCount > 0)
						{
							w.Write(144 * changeDataCount + 4); // 数据区
							SaveChangeData(w);
						}
					}
					// 永久性参数区
					w.Write((int)260);	// 永久参数长度
					// The permanent block is 16 zero bytes, a 96-byte project name and 144 zero
					// bytes, 256 bytes after its length of 260.
					w.Write(new byte[16]);
					w.Write(GetBytes(projectName, 96));
					w.Write(new byte[144]);
					// ROM盘文件信息
					if (!string.IsNullOrEmpty(m_strSourceParam))
					{
						// Four empty sections, each only its length field, come before the disk
						// info.
						w.Write((int)4); // 盘区参数
						w.Write((int)4); // 盘区参数
						w.Write((int)4); // 盘区参数
						w.Write((int)4); // 盘区参数
						SaveRomDiskInfo(w, PileParams);
					}
				}
				// ToArray still works after the writer has closed the stream.
				return Stream.ToArray();
			}
		}
		/// <summary>
		/// Writes the detail records. The grade field is a running level that moves up by one when
		/// a zero-load record leads, not nGrade. TimeGap is not the recorded TimeCount: it adds up
		/// the parameter block's gaps by position in the grade, so gaps 0, 5, 10, 15 give 0, 5, 15,
		/// 30 for a grade whose first sample is at time 0.
		/// </summary>
		private void SaveDetailsData(BinaryWriter w, tagPileParam_JycFile pileParam)
		{
			// The leading zero-load record carries direction 1 and zeros everywhere else.
			tagOneData_JycFile rd = new tagOneData_JycFile();
			rd.s = new double[12];
			rd.QDirect = 1;
			int reSetLevel = 0;
			if (m_JyData[0].fQGrade >= 0.01f)
			{
				rd.SaveToStream(w);
				reSetLevel++;
			}
			for (int i = 0; i < m_JyData.Count; i++)
			{
				int reSetTime = 0;
				rd.TimeGap = 0;
				rd.QGrade = reSetLevel;
				rd.QDirect = m_JyData[i].nDirect;
				rd.Q = (int)(m_JyData[i].fQGrade + 0.01f);
				// A grade that does not start at time 0 first gets an extra time-0 record; rd
				// still holds the previous grade's displacements (zeros for the first grade),
				// which this record repeats, and it uses gap position 0.
				if (m_JyData[i].RecordList[0].nTimeCount != 0)
				{
					rd.SaveToStream(w);
					reSetTime++;
				}
				for (int j = 0; j < m_JyData[i].RecordList.Count; j++)
				{
					// The previous record's TimeGap within this grade, reset to 0 at the grade
					// start, is what makes the gaps cumulative.
					int reSetTime2 = rd.TimeGap;
					rd = new tagOneData_JycFile(reSetLevel, m_JyData[i].RecordList[j]);
					if (m_JyData[i].nDirect == 1)
					{
						// Positions past the 12-entry gap table reuse its last gap.
						rd.TimeGap = reSetTime >= pileParam.LoadSampleGap.Length ? pileParam.LoadSampleGap[pileParam.LoadSampleGap.Length - 1] : pileParam.LoadSampleGap[reSetTime];
					}
					else
					{
						rd.TimeGap = reSetTime >= pileParam.UnloadSampleGap.Length ? pileParam.UnloadSampleGap[pileParam.UnloadSampleGap.Length - 1] : pileParam.UnloadSampleGap[reSetTime];
					}
					rd.TimeGap += reSetTime2;
					rd.SaveToStream(w);
					reSetTime++;
				}
				reSetLevel++;
			}
		}
		/// <summary>
		/// Writes the 496-byte source head from the parameter text. Labels with alternatives are
		/// tried in order, and values are cut at the first space or unit letter, e.g. "2000 kN"
		/// gives 2000. Values passed straight to Int32.Parse or float.Parse throw when their label
		/// is missing, which ends MakeJycFile with that exception.
		/// </summary>
		private void SaveSourceHead(BinaryWriter w, int sourceDataCount, int changeDataCount, tagPileParam_JycFile pileParam)
		{
			w.Write(GetBytes(m_strSerialNo, 16));
			w.Write(GetBytes(m_strMachineId, 16));
			w.Write(pileParam.TestTime);
			string strParam = GetParamFromXML("试验方法");
			w.Write(GetTestMethodIndex(strParam));
			w.Write(sourceDataCount);
			w.Write(changeDataCount);

			strParam = GetParamFromXML("最大预估荷载").Split(new char[] { ' ', 'k' })[0];
			w.Write((int)(float.Parse(strParam) + 0.01f));
			strParam = GetParamFromXML("预分级数");
			w.Write(Int32.Parse(strParam));
			strParam = GetParamFromXML("首次加载等级");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("首次加载级数");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("前两次加载等级");
			// The file stores this level counted from 0.
			w.Write(Int32.Parse(strParam) - 1);
			for (int i = 0; i < pileParam.LoadSampleGap.Length; i++) w.Write(pileParam.LoadSampleGap[i]); // 加载分级时间设置
			for (int i = 0; i < pileParam.UnloadSampleGap.Length; i++) w.Write(pileParam.UnloadSampleGap[i]); // 卸载分级时间设置
			for (int i = 0; i < pileParam.ChannelUsed.Length; i++) w.Write(pileParam.ChannelUsed[i]); // 位移通道
			w.Write((int)0);			// 数字油表
			w.Write((int)1);			// 最大预估荷载档位
			strParam = GetParamFromXML("千斤顶内径").Split(new char[] { ' ', 'm' })[0];
			// A missing jack diameter is written as 0.
			if (!string.IsNullOrEmpty(strParam)) w.Write(Int32.Parse(strParam)); else w.Write((int)0);
			strParam = GetParamFromXML("千斤顶数量");
			w.Write(Int32.Parse(strParam));
			w.Write((int)0);			// 网络传输设置
			strParam = GetParamFromXML("最大允许沉降量");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("允许沉降量");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("允许位移量");
			string strValue = strParam.Split(new char[] { ' ', 'm' })[0];
			// A missing allowed settlement or uplift is written as 0, like the jack diameter.
			w.Write(string.IsNullOrEmpty(strValue) ? 0.0 : double.Parse(strValue));
			strParam = GetParamFromXML("最大允许上拔量");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("允许上拔量");
			strValue = strParam.Split(new char[] { ' ', 'm' })[0];
			w.Write(string.IsNullOrEmpty(strValue) ? 0.0 : double.Parse(strValue));
			string strJackSn, strPressSN;
			strParam = GetParamFromXML("千斤顶率定编号");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("千斤顶编号");
			// Only the first token of a list of jack numbers is kept.
			strJackSn = strParam.Split(new char[] { ' ', ',' })[0];
			w.Write(GetBytes(strJackSn, 32));
			strParam = GetParamFromXML("位移传感器编号");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("传感器编号");
			string[] strIDOfSensor = strParam.Split(new char[] { ' ', ',' });
			for (int i = 0; i < 12; i++)	//	位移传感器
			{
				// An entry equal to the marker text in the comparison, or a position past the
				// list, is written as 16 zero bytes.
				if (i < strIDOfSensor.Length && string.Compare(strIDOfSensor[i], "未用") != 0)
					w.Write(GetBytes(strIDOfSensor[i], 16));
				else
					w.Write(new byte[16]);
			}
			strParam = GetParamFromXML("压力传感器编号");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("力传感器编号");
			if (string.IsNullOrEmpty(strParam)) strParam = GetParamFromXML("编号");
			strPressSN = strParam;
			w.Write(new byte[16]);	// 电池电压传感器
			w.Write(GetBytes(strPressSN, 16));	// 压力传感器编号
		}
		/// <summary>
		/// Writes a 4-byte length of 512 followed by 512 bytes: a fixed four-byte tag, the first
		/// sample's time as a 2-byte year and one byte each for day, month, minute, hour, a zero
		/// and second, the pile name, machine id, serial number and padding.
		/// </summary>
		private void SaveRomDiskInfo(BinaryWriter w, tagPileParam_JycFile pileParam)
		{
			w.Write((int)512);	// 自己约定
			w.Write(new byte[] { 5, 0, 1, 0 });
			// Requires at least one grade with a record, which MakeJycFile has already checked.
			DateTime time = m_JyData[0].RecordList[0].SampleTime;
			w.Write((short)time.Year);
			w.Write((byte)time.Day);
			w.Write((byte)time.Month);
			w.Write((byte)time.Minute);
			w.Write((byte)time.Hour);
			w.Write((byte)0);
			w.Write((byte)time.Second);
			w.Write(new byte[8]);
			byte[] pileName = new byte[8];
			// Only 7 bytes are copied, so the eighth stays 0.
			Array.Copy(pileParam.cPileName, 0, pileName, 0, 7);
			w.Write(pileName);
			w.Write((float)0);
			w.Write((short)0);
			w.Write(GetBytes(m_strMachineId, 16));
			w.Write(GetBytes(m_strSerialNo, 24));
			w.Write(new byte[58]);
			w.Write((byte)255); // 最大位移采样设置
			w.Write(new byte[379]);
		}
		/// <summary>
		/// Writes every kept record in grade and index order; status 1 marks a sample that also has
		/// versions in the change list.
		/// </summary>
		private void SaveSourceData(BinaryWriter w)
		{
			for (int i = 0; i < m_JyData.Count; i++)
			{
				for (int j = 0; j < m_JyData[i].RecordList.Count; j++)
				{
					int nChanged = 0;
					JyRecordStruct record = m_JyData[i].RecordList[j];
					foreach (JyChangedRecordStruct changed in m_ChangedData)
					{
						if (changed.nGrade == record.nGrade && changed.nIndex == record.nIndex)
						{
							nChanged = 1;
							break;
						}
					}
					SaveOneSourceData(w, record, nChanged);
				}
			}
		}
		/// <summary>
		/// For versions A, B, C of one sample this writes A(0), A(0), B(1), then B(1), B(0), C(1):
		/// each pair gives the earlier version twice and the later one once, with the statuses
		/// shown.
		/// </summary>
		private void SaveChangeData(BinaryWriter w)
		{
			for (int i = 0; i < m_ChangedData.Count; i++)
			{
				int nChanged = 0;
				for (int j = 1; j < m_ChangedData[i].RecordList.Count; j++)
				{
					JyRecordStruct record = m_ChangedData[i].RecordList[j - 1];
					SaveOneSourceData(w, record, nChanged);
					SaveOneSourceData(w, record, 0);
					nChanged = 1;
					record = m_ChangedData[i].RecordList[j];
					SaveOneSourceData(w, record, nChanged);
				}
			}
		}
		/// <summary>
		/// Writes one 144-byte source record. The time is whole seconds since 1970 in UTC, 0 when
		/// outside the int range. Loads are truncated after adding 0.01, so 399.995 gives 400 but
		/// 399.98 gives 399. Each channel writes its down value, else its up value, else 0.
		/// </summary>
		private void SaveOneSourceData(BinaryWriter w, JyRecordStruct record, int changeStatus)
		{
			TimeSpan ts = record.SampleTime.ToUniversalTime() - new DateTime(1970, 1, 1);
			uint dt32 = (ts.TotalSeconds < 0) || (ts.TotalSeconds >= Int32.MaxValue) ? (uint)0 : (uint)ts.TotalSeconds;
			w.Write(dt32);
			w.Write(changeStatus);									// 修改状态 0未修改  1已修改
			w.Write((int)record.nDirect);							// 加载方向，1加 0卸
			w.Write((int)record.nGrade);							// 实测采样会出现连续的相同级
			w.Write((int)(record.nIndex - 1));						// 同一级内各次加载记录指针，从0开始
			w.Write((int)(record.fQGrade + 0.01f));					// 加载等级（理论荷载，先用负数，转换坐标时使用的是绝对值）
			w.Write((int)0);										// 千斤顶ID，只有编号0
			w.Write((int)(record.fQ + 0.01f));						// 实测荷载（kN，先用负数，转换坐标时使用的是绝对值）
			w.Write((double)0);										// 千斤顶行程
			w.Write((double)(record.fP.HasValue ? record.fP.Value : 0)); // 压力传感器读数（实地试验为0，单位：MPa，先用负数）
			for (int i = 0; i < record.fS.Length; i++)
			{
				double value = 0;
				if (record.fS[i].HasValue)
					value = record.fS[i].Value;
				else if (record.fUpS[i].HasValue)
					value = record.fUpS[i].Value;
				w.Write(value);
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 辅助工具
		public static byte[] GetBytes(string str, int length)
		{
			// Encodes with GB2312 and resizes to exactly length bytes, padding with zeros or
			// cutting, then forces the last byte to 0. Example: "ABC" at 8 gives its three bytes
			// and five zeros; a text of 10 bytes at 8 keeps its first 7 bytes.
			byte[] retval = System.Text.Encoding.GetEncoding("gb2312").GetBytes(str);
			Array.Resize<byte>(ref retval, length);
			retval[length - 1] = 0;
			return retval;
		}
		/// <summary>
		/// Returns the text between the first occurrence of label and its next occurrence, dropping
		/// one character after the first and two before the second, which fits a tag pair:
		/// "&lt;预分级数&gt;10&lt;/预分级数&gt;" gives "10". A label at position 0 or absent, or an empty
		/// value, gives an empty string.
		/// </summary>
		private string GetParamFromXML(string label)
		{
			if (!string.IsNullOrEmpty(m_strSourceParam) && !string.IsNullOrEmpty(label))
			{
				int nIndexFirstS = m_strSourceParam.IndexOf(label, 0); // 第一次提取位置
				if (nIndexFirstS > 0)
				{
					nIndexFirstS = nIndexFirstS + label.Length + 1; // 值的开始位置
					int nIndexNextF = m_strSourceParam.IndexOf(label, nIndexFirstS);	// 寻找匹配值的字符串位置
					if (nIndexNextF > nIndexFirstS + 2)
					{
						return m_strSourceParam.Substring(nIndexFirstS, nIndexNextF - nIndexFirstS - 2);
					}
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Returns the position of the first full name that method starts with, then of the first
		/// short name; 100 when nothing matches. The first prefix match in array order wins.
		/// </summary>
		private int GetTestMethodIndex(string method)
		{
			string[] methodNames = new string[]{ "桩基慢速维持荷载法", "桩基快速维持荷载法", "复合地基试验", "基岩试验", "自定义试验",
				"冻土慢速试验", "冻土快速试验", "平板载荷试验", "岩石锚杆试验", "抗拔试验", "桩基快速维持荷载法(广东版)",
				"平板载荷试验(广东版)", "桩基快速维持荷载法(江苏版)", "桩基慢速维持荷载法(江苏版)", "桩基慢速维持荷载法(河北版)",
				"桩基快速维持荷载法(河北版)", "抗拔试验(河北版)", "桩基快速维持荷载法(湖北版)", "抗拔试验(湖北版)", "平板载荷试验(湖北版)"
			};

			string[] shortNames = new string[] {"行标慢速", "行标快速", "行标复合", "行标岩基", "自定义",
				"冻土慢速试验", "冻土快速试验", "国标平板", "岩石锚杆", "行标抗拔", "广东快速",
				"广东平板", "江苏快速", "江苏慢速", "河北慢速", "河北快速", "河北抗拔", "湖北验收",
				"湖北抗拔", "湖北平板"
			};
			for (int i = 0; i < methodNames.Length; i++)
			{
				if (method.StartsWith(methodNames[i])) return i;
			}
			for (int i = 0; i < shortNames.Length; i++)
			{
				if (method.StartsWith(shortNames[i])) return i;
			}
			return 100;
		}
		#endregion

		#region CurveClass
		/// <summary>
		/// Base chart: OnDraw fixes the order of steps and subclasses override the range, X-axis
		/// and curve steps. Values map onto 90% of the curve rectangle's width and height, leaving
		/// the far tenth of each axis for the arrow and unit text. In settlement mode the X axis
		/// runs along the top and Y grows downward; with m_bIsUp it runs along the bottom and Y
		/// grows upward.
		/// </summary>
		internal class Curve
		{
			protected JyDoc m_Doc;						//	数据
			protected tagJyCurveFormat m_Style;			//	格式
			protected Pen m_PenCoordinate;				//	坐标
			protected Pen m_PenLoad;					//  正线(加载线)
			protected Pen m_PenUnload;					//  反线(卸载线)
			protected Pen m_PenLabel;					//	连接线
			protected Pen m_PenDot;						//  正线(加载点)
			protected Brush m_BrushDot;					//  正线(加载点)
			protected Pen m_PenUp;						//  上拔正线(加载线)
			protected Pen m_PenUpDot;					//  上拔正线(加载点)
			protected Brush m_BrushUpDot;				//  上拔正线(加载点)
			protected Font m_FontTitleEn;				//	英文题签字体
			protected Font m_FontTitleCn;				//	中文题签字体
			protected Font m_FontScale;					//	坐标刻度字体
			protected Font m_FontLable;					//	标签字体
			/// <summary>
			/// Saved in CreateGdiObject and restored in DeleteGdiObject.
			/// </summary>
			GraphicsState m_GdiState;					//	原始图形状态
			protected RectangleF m_rcWindow;			//	图像窗口
			protected RectangleF m_rcImage;				//	图像大小
			protected RectangleF m_rcCurve;				//	曲线绘制范围
			protected float m_fXMax;					//	曲线X轴最大值
			protected float m_fXMin;					//	曲线X轴最小值
			protected float m_fYMax;					//	曲线Y轴最大值
			protected float m_fYMin;					//	曲线Y轴最小值
			/// <summary>
			/// Multiplies the window size in OnPrepareDC; it stays 1.0 in this class.
			/// </summary>
			protected float m_fScale;					//	曲线自动缩放比
			protected float m_fRatioXY;					//	坐标轴的长宽比
			protected string m_strScaleX;				//  横轴刻度单位
			protected string m_strScaleY;				//  纵轴刻度单位
			protected string m_strTitle;				//  标题
			protected int m_nWidth;						//  图像大小
			protected int m_nHeight;					//  图像大小
			protected bool m_bIsUp;						//  绘制上(卸)拔曲线
			/// <summary>
			/// A value of 0 or less means the image's own width-to-height ratio is used.
			/// </summary>
			protected float m_fRatio;					//  坐标系长宽比
			protected bool m_bIsDrawUpChannel;			//  绘图是否绘制上测量通道数据
			public string strScaleX						//  设置Curve绘图时的横轴标志Q (kN)
			{
				get { return m_strScaleX; }
				set { m_strScaleX = value; }
			}
			public string strScaleY						//  设置Curve绘图时的纵轴标志s (mm)
			{
				get { return m_strScaleY; }
				set { m_strScaleY = value; }
			}
			public string Title							//  设置标题
			{
				get { return m_strTitle; }
				set { m_strTitle = value; }
			}
			public int Width							//  设置图像大小
			{
				get { return m_nWidth; }
				// Sizes of 15 or less are ignored.
				set { if (value > 15) m_nWidth = value; }
			}
			public int Height							//  设置图像大小
			{
				get { return m_nHeight; }
				set { if (value > 15) m_nHeight = value; }
			}
			public bool IsUp							//  绘制上(卸)拔曲线
			{
				get { return m_bIsUp; }
				set { m_bIsUp = value; }
			}
			public float Ratio							//  设置坐标系长宽比
			{
				get { return m_fRatio; }
				// Values of magnitude 0.1 or less are ignored; an accepted negative value still
				// makes OnPrepareDC use the image ratio.
				set { if (Math.Abs(value) > 0.1) m_fRatio = value; }
			}
			public bool IsDrawUpChannel						//  绘图时是否绘制上测量通道数据
			{
				get { return m_bIsDrawUpChannel; }
				set { m_bIsDrawUpChannel = value; }
			}
			/// <summary>
			/// Size and the up-channel flag are copied from the document once, so later document
			/// changes do not reach this instance.
			/// </summary>
			public Curve(JyDoc Doc)						//  构造函数Doc为数据
			{
				m_Doc = Doc;
				InitCurveFormat(ref m_Style);
				m_nWidth = Doc.ImageWidth;
				m_nHeight = Doc.ImageHeight;
				m_bIsUp = false;
				m_fRatio = -1.0f;
				m_bIsDrawUpChannel = Doc.IsDrawUpChannel;
				m_fScale = 1.0f;
				m_fRatioXY = ((float)m_nWidth) / m_nHeight;
				m_rcWindow = new RectangleF();
				m_rcImage = m_rcWindow;
				m_rcCurve = m_rcImage;
				m_fXMin = m_fYMin = 0;
				m_fXMax = 10;
				m_fYMax = 1;
			}
			/// <summary>
			/// CalcMaxMinValue runs first because every drawing step maps values through the
			/// ranges, and OnPrepareDC must precede CreateGdiObject because it scales pen widths
			/// and font sizes. Those sizes are scaled in place, so a second OnDraw on one instance
			/// would scale them again.
			/// </summary>
			public virtual void OnDraw(Graphics Graphics)
			{
				CalcMaxMinValue();
				OnPrepareDC(Graphics);
				CreateGdiObject(Graphics);
				DrawTitle(Graphics);
				DrawXCoordinate(Graphics);
				DrawYCoordinate(Graphics);
				DrawGrid(Graphics);
				DrawCurve(Graphics);
				DrawLabel(Graphics);
				DeleteGdiObject(Graphics);
			}
			/// <summary>
			/// Every line style starts as a copy of one teal solid style and is then changed field
			/// by field; the structs are copied on assignment, so those changes stay with their own
			/// style. Sizes are for a 1000-pixel image and are rescaled in OnPrepareDC, and a width
			/// of 0 means a one-pixel pen.
			/// </summary>
			protected virtual void InitCurveFormat(ref tagJyCurveFormat Style)
			{
				tagJyLineStyle LineStyle = new tagJyLineStyle();
				LineStyle.Color = Color.FromArgb(0, 128, 128);
				LineStyle.PenStyle = DashStyle.Solid;
				LineStyle.fWidth = 0.0f;
				Style.CoordinateStyle = LineStyle;
				Style.LoadCurveStyle = LineStyle;
				Style.UnloadCurveStyle = LineStyle;
				Style.LabelLineStyle = LineStyle;
				Style.UpCurveStyle = LineStyle;
				Style.CoordinateStyle.Color = Color.FromArgb(255, 0, 0);
				Style.LabelLineStyle.Color = Color.FromArgb(255, 0, 0);
				Style.LabelLineStyle.PenStyle = DashStyle.DashDot;
				Style.UpCurveStyle.PenStyle = DashStyle.Dash;
				Style.UpCurveStyle.Color = Color.FromArgb(255, 128, 0);
				tagJyFontStyle FontStyle;
				FontStyle.Color = Color.FromArgb(0, 0, 255);
				FontStyle.fHeight = 30.0f;
				FontStyle.strName = "Times New Roman";
				Style.ScaleFont = FontStyle;
				Style.LabelFont = FontStyle;
				Style.LabelFont.Color = Color.FromArgb(255, 0, 0);
				Style.TitleFontEn = FontStyle;
				Style.TitleFontEn.fHeight = 50.0f;
				Style.TitleFontCn = Style.TitleFontEn;
				Style.TitleFontCn.strName = "宋体";
				Style.DotStyle.bIsFilled = true;
				Style.DotStyle.Color = Color.FromArgb(0, 128, 128);
				Style.DotStyle.fDiameter = 12.0f;
				Style.UpDotStyle.bIsFilled = false;
				Style.UpDotStyle.Color = Color.FromArgb(255, 128, 0);
				Style.UpDotStyle.fDiameter = 10.0f;
				Style.nGridNum = 0;
				Style.fLongScale = 14.0f;
				Style.fShortScale = 8.0f;
				Style.fArrowWidth = 45.0f;
				Style.fArrowHeight = 11.0f;
				Style.crBkgnd = Color.FromArgb(255, 255, 255);
			}
			/// <summary>
			/// Fits a window of the chosen ratio into the image and centres it, insets 1% of the
			/// shorter side, then leaves 15% on the left and 15% on top (10% in uplift mode) for
			/// labels. Example: 480×640 with the default ratio keeps 480×640, the inset is 4.8, and
			/// sizes scale by 0.48, so a 30-pixel font becomes 14.4.
			/// </summary>
			protected virtual void OnPrepareDC(Graphics Graphics)
			{
				m_fRatioXY = m_fRatio > 0 ? m_fRatio : ((float)m_nWidth) / m_nHeight;
				m_rcWindow = new RectangleF(0, 0, m_nWidth * m_fScale, m_nHeight * m_fScale);
				// Shrinks whichever side is too long for the ratio.
				if (m_rcWindow.Width < m_rcWindow.Height * m_fRatioXY) m_rcWindow.Height = m_rcWindow.Width / m_fRatioXY; else m_rcWindow.Width = m_rcWindow.Height * m_fRatioXY;
				m_rcImage = m_rcWindow;
				float fBase = Math.Min(m_rcImage.Width, m_rcImage.Height);
				m_rcImage.Inflate(-0.01f * fBase, -0.01f * fBase);
				m_rcCurve = m_rcImage;
				m_rcCurve.X += m_rcImage.Width * 0.15f;
				m_rcCurve.Width -= m_rcImage.Width * 0.15f;
				m_rcCurve.Y += m_bIsUp ? m_rcImage.Height * 0.10f : m_rcImage.Height * 0.15f;
				m_rcCurve.Height -= m_rcImage.Height * 0.15f;
				float fRatio = fBase / 1000;
				// Widths below 1 become 0, which GDI+ draws one pixel wide.
				m_Style.CoordinateStyle.fWidth = (m_Style.CoordinateStyle.fWidth < 1.0f) ? 0 : m_Style.CoordinateStyle.fWidth * fRatio;
				m_Style.LoadCurveStyle.fWidth = (m_Style.LoadCurveStyle.fWidth < 1.0f) ? 0 : m_Style.LoadCurveStyle.fWidth * fRatio;
				m_Style.UnloadCurveStyle.fWidth = (m_Style.UnloadCurveStyle.fWidth < 1.0f) ? 0 : m_Style.UnloadCurveStyle.fWidth * fRatio;
				m_Style.LabelLineStyle.fWidth = (m_Style.LabelLineStyle.fWidth < 1.0f) ? 0 : m_Style.LabelLineStyle.fWidth * fRatio;
				m_Style.UpCurveStyle.fWidth = (m_Style.UpCurveStyle.fWidth < 1.0f) ? 0 : m_Style.UpCurveStyle.fWidth * fRatio;
				m_Style.TitleFontEn.fHeight *= fRatio;
				m_Style.TitleFontCn.fHeight *= fRatio;
				m_Style.ScaleFont.fHeight *= fRatio;
				m_Style.LabelFont.fHeight *= fRatio;
				m_Style.DotStyle.fDiameter *= fRatio;
				m_Style.UpDotStyle.fDiameter *= fRatio;
				m_Style.fLongScale *= fRatio;
				m_Style.fShortScale *= fRatio;
				m_Style.fArrowWidth *= fRatio;
				m_Style.fArrowHeight *= fRatio;
				Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				// The translation centres the window when it is narrower or shorter than the
				// bitmap.
				Graphics.TranslateTransform((m_nWidth - m_rcWindow.Width) / 2f, (m_nHeight - m_rcWindow.Height) / 2f);
				Graphics.Clear(m_Style.crBkgnd);
			}
			/// <summary>
			/// Creates pens, brushes and fonts from the scaled style; the fonts are sized in
			/// pixels, so the heights from OnPrepareDC apply directly.
			/// </summary>
			protected virtual void CreateGdiObject(Graphics Graphics)
			{
				m_GdiState = Graphics.Save();
				m_PenCoordinate = new Pen(m_Style.CoordinateStyle.Color, m_Style.CoordinateStyle.fWidth);
				m_PenCoordinate.DashStyle = m_Style.CoordinateStyle.PenStyle;
				m_PenLabel = new Pen(m_Style.LabelLineStyle.Color, m_Style.LabelLineStyle.fWidth);
				m_PenLabel.DashStyle = m_Style.LabelLineStyle.PenStyle;
				m_PenLoad = new Pen(m_Style.LoadCurveStyle.Color, m_Style.LoadCurveStyle.fWidth);
				m_PenLoad.DashStyle = m_Style.LoadCurveStyle.PenStyle;
				m_PenUnload = new Pen(m_Style.UnloadCurveStyle.Color, m_Style.UnloadCurveStyle.fWidth);
				m_PenUnload.DashStyle = m_Style.UnloadCurveStyle.PenStyle;
				m_PenUp = new Pen(m_Style.UpCurveStyle.Color, m_Style.UpCurveStyle.fWidth);
				m_PenUp.DashStyle = m_Style.UpCurveStyle.PenStyle;
				m_PenDot = new Pen(m_Style.DotStyle.Color);
				m_PenDot.Width = 0;
				m_PenDot.DashStyle = DashStyle.Solid;
				m_BrushDot = new SolidBrush(m_Style.DotStyle.Color);
				m_PenUpDot = new Pen(m_Style.UpDotStyle.Color);
				m_PenUpDot.Width = 0;
				m_PenUpDot.DashStyle = DashStyle.Solid;
				m_BrushUpDot = new SolidBrush(m_Style.UpDotStyle.Color);
				m_FontTitleEn = new Font(m_Style.TitleFontEn.strName, m_Style.TitleFontEn.fHeight, GraphicsUnit.Pixel);
				m_FontTitleCn = new Font(m_Style.TitleFontCn.strName, m_Style.TitleFontCn.fHeight, GraphicsUnit.Pixel);
				m_FontScale = new Font(m_Style.ScaleFont.strName, m_Style.ScaleFont.fHeight, GraphicsUnit.Pixel);
				m_FontLable = new Font(m_Style.LabelFont.strName, m_Style.LabelFont.fHeight, GraphicsUnit.Pixel);
			}
			/// <summary>
			/// Must follow CreateGdiObject; restoring first returns the Graphics to its state
			/// before drawing.
			/// </summary>
			protected virtual void DeleteGdiObject(Graphics Graphics)
			{
				Graphics.Restore(m_GdiState);
				m_PenCoordinate.Dispose();
				m_PenLoad.Dispose();
				m_PenUnload.Dispose();
				m_PenLabel.Dispose();
				m_PenDot.Dispose();
				m_PenUp.Dispose();
				m_PenUpDot.Dispose();
				m_BrushDot.Dispose();
				m_BrushUpDot.Dispose();
				m_FontTitleEn.Dispose();
				m_FontTitleCn.Dispose();
				m_FontScale.Dispose();
				m_FontLable.Dispose();
			}
			/// <summary>
			/// Fills a triangle whose tip is TopPoint: horizontal arrows point right, vertical ones
			/// point down, or up in uplift mode, matching the direction values grow. fArrowWidth is
			/// the length along the axis and fArrowHeight the base.
			/// </summary>
			protected virtual void DrawArrow(Graphics Graphics, PointF TopPoint, bool bVert)
			{
				PointF[] LinePoints = new PointF[4];
				LinePoints[0] = TopPoint;
				LinePoints[3] = TopPoint;
				if (bVert)
				{
					if (m_bIsUp) LinePoints[1].Y = LinePoints[2].Y = TopPoint.Y + m_Style.fArrowWidth; else LinePoints[1].Y = LinePoints[2].Y = TopPoint.Y - m_Style.fArrowWidth;
					LinePoints[1].X = TopPoint.X - m_Style.fArrowHeight / 2;
					LinePoints[2].X = TopPoint.X + m_Style.fArrowHeight / 2;
				}
				else
				{
					LinePoints[1].X = LinePoints[2].X = TopPoint.X - m_Style.fArrowWidth;
					LinePoints[1].Y = TopPoint.Y - m_Style.fArrowHeight / 2;
					LinePoints[2].Y = TopPoint.Y + m_Style.fArrowHeight / 2;
				}
				byte[] LinePointType = { (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line };
				GraphicsPath Path = new GraphicsPath(LinePoints, LinePointType);
				Path.FillMode = FillMode.Winding;
				SolidBrush Brush = new SolidBrush(m_Style.CoordinateStyle.Color);
				Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				Graphics.FillPath(Brush, Path);
				Graphics.SmoothingMode = SmoothingMode.Default;
				Brush.Dispose();
				Path.Dispose();
			}
			protected virtual void DrawTitle(Graphics Graphics) { DrawTitle(Graphics, m_strTitle); }
			/// <summary>
			/// Centred horizontally a quarter of the way down the space above the curve rectangle;
			/// a null or empty title draws nothing.
			/// </summary>
			protected virtual void DrawTitle(Graphics Graphics, string strTitle)
			{
				if (strTitle == null) return;
				if (strTitle.Length <= 0) return;
				RectangleF Rect = m_rcImage;
				Rect.Y += (m_rcCurve.Top - m_rcImage.Top) / 4;
				StringFormat StringFormat = new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.NoWrap);
				StringFormat.Alignment = StringAlignment.Center;
				StringFormat.LineAlignment = StringAlignment.Near;
				SolidBrush Brush = new SolidBrush(m_Style.TitleFontEn.Color);
				Graphics.DrawString(strTitle, m_FontTitleEn, Brush, Rect, StringFormat);
				Brush.Dispose();
			}
			/// <summary>
			/// The X axis lies on the top edge in settlement mode and the bottom edge in uplift
			/// mode, with the arrow at the right and the unit text just inside the arrow end.
			/// </summary>
			protected virtual void DrawXCoordinate(Graphics Graphics)
			{
				if (m_bIsUp)
				{
					Graphics.DrawLine(m_PenCoordinate, m_rcCurve.Left - 0.5f, m_rcCurve.Bottom, m_rcCurve.Right, m_rcCurve.Bottom);
					DrawArrow(Graphics, new PointF(m_rcCurve.Right, m_rcCurve.Bottom), false);
				}
				else
				{
					Graphics.DrawLine(m_PenCoordinate, m_rcCurve.Left - 0.5f, m_rcCurve.Top, m_rcCurve.Right, m_rcCurve.Top);
					DrawArrow(Graphics, new PointF(m_rcCurve.Right, m_rcCurve.Top), false);
				}
				if (m_strScaleX != null && m_strScaleX.Length > 0)
				{
					StringFormat StringFormat = new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.NoWrap);
					SolidBrush Brush = new SolidBrush(m_Style.ScaleFont.Color);
					PointF TitleOrg = new PointF();
					TitleOrg.X = m_rcCurve.Right;
					TitleOrg.Y = m_bIsUp ? m_rcCurve.Bottom - m_Style.fLongScale : m_rcCurve.Top + m_Style.fLongScale;
					StringFormat.LineAlignment = m_bIsUp ? StringAlignment.Far : StringAlignment.Near;
					StringFormat.Alignment = StringAlignment.Far;
					Graphics.DrawString(m_strScaleX, m_FontScale, Brush, TitleOrg, StringFormat);
					Brush.Dispose();
				}
			}
			/// <summary>
			/// Draws the Y axis with its arrow at the end where values grow, the unit text, eleven
			/// labels with two decimals from m_fYMin to m_fYMax over 90% of the height, and unless
			/// a grid is requested long ticks at each tenth except the origin with four short ticks
			/// between.
			/// </summary>
			protected virtual void DrawYCoordinate(Graphics Graphics)
			{
				Graphics.DrawLine(m_PenCoordinate, m_rcCurve.Left, m_rcCurve.Top, m_rcCurve.Left, m_rcCurve.Bottom);
				if (m_bIsUp) DrawArrow(Graphics, new PointF(m_rcCurve.Left, m_rcCurve.Top), true); else DrawArrow(Graphics, new PointF(m_rcCurve.Left, m_rcCurve.Bottom), true);
				StringFormat StringFormat = new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.NoWrap);
				SolidBrush Brush = new SolidBrush(m_Style.ScaleFont.Color);
				PointF TitleOrg = new PointF();
				if (m_strScaleY != null && m_strScaleY.Length > 0)
				{
					TitleOrg.X = m_rcCurve.Left + m_Style.fLongScale;
					TitleOrg.Y = m_bIsUp ? m_rcCurve.Top : m_rcCurve.Bottom;
					StringFormat.Alignment = StringAlignment.Near;
					StringFormat.LineAlignment = m_bIsUp ? StringAlignment.Near : StringAlignment.Far;
					Graphics.DrawString(m_strScaleY, m_FontScale, Brush, TitleOrg, StringFormat);
				}
				StringFormat.Alignment = StringAlignment.Far;
				StringFormat.LineAlignment = StringAlignment.Center;
				TitleOrg.X = m_rcCurve.Left - m_Style.fLongScale * 6.0f / 5.0f;
				float fScale = m_rcCurve.Height * 9.0f / 10.0f, fValue;
				string strLabel;
				for (int i = 0; i < 11; i++)
				{
					TitleOrg.Y = m_bIsUp ? m_rcCurve.Bottom - fScale * i / 10.0f : m_rcCurve.Top + fScale * i / 10.0f;
					fValue = m_fYMin + ((m_fYMax - m_fYMin) * i) / 10.0f;
					strLabel = string.Format("{0:F2}", fValue);
					Graphics.DrawString(strLabel, m_FontScale, Brush, TitleOrg, StringFormat);
				}
				Brush.Dispose();
				if (m_Style.nGridNum > 0) return;
				// 刻度
				float fScaleOrgX = m_rcCurve.Left;
				float fScaleEndX = m_rcCurve.Left - m_Style.fLongScale;
				float fShortEndX = m_rcCurve.Left - m_Style.fShortScale;
				for (int i = 0; i < 11; i++)
				{
					float fOrgY = m_bIsUp ? m_rcCurve.Bottom - fScale * i / 10.0f : m_rcCurve.Top + fScale * i / 10.0f;
					if (i > 0)
					{
						Graphics.DrawLine(m_PenCoordinate, fScaleOrgX, fOrgY, fScaleEndX, fOrgY);
					}
					if (i < 10)
					{
						for (int j = 1; j < 5; j++)
						{
							fOrgY = m_bIsUp ? m_rcCurve.Bottom - fScale * (i * 5 + j) / 50.0f : m_rcCurve.Top + fScale * (i * 5 + j) / 50.0f;
							Graphics.DrawLine(m_PenCoordinate, fScaleOrgX, fOrgY, fShortEndX, fOrgY);
						}
					}
				}
			}
			protected virtual void DrawGrid(Graphics Graphics)
			{
			}
			/// <summary>
			/// X runs from 0 to the larger of the maximum load and 10. Y always includes 0 and is
			/// widened to a round span: below 5 to the next whole number, below 20 by 20%
			/// truncated, else to the next multiple of 5; e.g. 0..3.2 gives 0..4 and 23 gives 25.
			/// With both signs the minimum is floored and the top raised by 1 if needed: -0.3..12
			/// gives span 14, then -1..13.
			/// </summary>
			protected virtual void CalcMaxMinValue()
			{
				m_fXMin = m_fYMin = 0;
				m_fXMax = 10;
				m_fYMax = 1;
				// With no grades the default ranges 0..10 and 0..1 remain.
				if (m_Doc.JyDataInfo.nGradeCount <= 0) return;
				m_fXMax = Math.Max(m_Doc.JyDataInfo.fQMax, 10.0f);
				if (m_bIsDrawUpChannel)
				{
					m_fYMin = Math.Min(m_Doc.JyDataInfo.fSMin, m_Doc.JyDataInfo.fUpSMin);
					m_fYMax = Math.Max(m_Doc.JyDataInfo.fSMax, m_Doc.JyDataInfo.fUpSMax);
					m_fYMin = Math.Min(m_fYMin, 0);
					m_fYMax = Math.Max(m_fYMax, 0);
				}
				else
				{
					m_fYMin = Math.Min(m_Doc.JyDataInfo.fSMin, 0);
					m_fYMax = Math.Max(m_Doc.JyDataInfo.fSMax, 0);
				}
				float fYSpan = m_fYMax - m_fYMin;
				if (fYSpan < 5.00001f)
					fYSpan = (int)(fYSpan - 0.00001f) + 1.0f;
				else if (fYSpan < 20.00001f)
					fYSpan = (int)(fYSpan * 1.2f);
				else
					fYSpan = (int)((fYSpan - 0.00001) / 5.0 + 1.0) * 5;
				if (m_fYMin >= 0)
					m_fYMax = m_fYMin + fYSpan;
				else if (m_fYMax <= 0)
					m_fYMin = m_fYMax - fYSpan;
				else
				{
					m_fYMin = (float)Math.Floor(m_fYMin);
					float fYEnd = m_fYMin + fYSpan;
					m_fYMax = fYEnd > m_fYMax ? fYEnd : fYEnd + 1.0f;
				}
			}
			/// <summary>
			/// Screen point of s = 0 at the left edge, using the same 90% height mapping as the
			/// subclasses, so curves start at the origin even when Y has negative values.
			/// </summary>
			protected PointF GetZeroPoint()
			{
				float fWidth = m_rcCurve.Height * 0.9f;
				float fYLength = m_fYMax - m_fYMin;
				float fY = -m_fYMin / fYLength;
				return new PointF()
				{
					X = m_rcCurve.Left,
					Y = m_bIsUp ? m_rcCurve.Bottom - fWidth * fY : m_rcCurve.Top + fWidth * fY,
				};
			}
			protected virtual void DrawCurve(Graphics Graphics)
			{
			}
			protected virtual void DrawLabel(Graphics Graphics)
			{
			}
		}
		/// <summary>
		/// Load-settlement chart: one point per grade at its theoretical load and final average
		/// displacement, joined in grade order starting at the origin.
		/// </summary>
		internal class Qs : Curve
		{
			public Qs(JyDoc Doc)						//	构造函数Doc:数据
				: base(Doc)
			{
				m_strScaleX = "Q (kN)";
				m_strScaleY = "s (mm)";
				m_strTitle = "Q-s 曲线";
			}
			/// <summary>
			/// Segments ending at an unloading grade use the unload pen. The up-channel polyline
			/// and its dots use the grades' final up averages and are drawn only when the chart
			/// asks for up channels and the data has them.
			/// </summary>
			protected override void DrawCurve(Graphics Graphics)
			{
				int count = m_Doc.JyDataInfo.nGradeCount;
				int nLoadCount = m_Doc.JyDataInfo.nLoadGradeCount;
				PointF Org = GetZeroPoint();
				PointF Org2;
				RectangleF r;
				for (int i = 0; i < count; i++)//绘图-正线
				{
					Org2 = GetGradePoint(i);//求点
					if (i < nLoadCount) Graphics.DrawLine(m_PenLoad, Org, Org2); else Graphics.DrawLine(m_PenUnload, Org, Org2);//绘线
					Org = Org2;
				}
				r = new RectangleF();
				for (int i = 0; i < count; i++)//绘图-正点
				{
					Org2 = GetGradePoint(i);
					r.X = Org2.X - m_Style.DotStyle.fDiameter / 2;
					r.Y = Org2.Y - m_Style.DotStyle.fDiameter / 2;
					r.Height = m_Style.DotStyle.fDiameter;
					r.Width = m_Style.DotStyle.fDiameter;
					if (m_Style.DotStyle.bIsFilled) Graphics.FillEllipse(m_BrushDot, r); else Graphics.DrawEllipse(m_PenDot, r);
				}
				if (m_bIsDrawUpChannel && m_Doc.IsIncludeUpChannel)
				{
					Org = GetZeroPoint();
					for (int i = 0; i < count; i++)//绘图-正线
					{
						Org2 = GetUpGradePoint(i);//求点
						Graphics.DrawLine(m_PenUp, Org, Org2);//绘线
						Org = Org2;
					}
					for (int i = 0; i < count; i++)//绘图-正点
					{
						Org2 = GetUpGradePoint(i);
						r.X = Org2.X - m_Style.UpDotStyle.fDiameter / 2;
						r.Y = Org2.Y - m_Style.UpDotStyle.fDiameter / 2;
						r.Height = m_Style.UpDotStyle.fDiameter;
						r.Width = m_Style.UpDotStyle.fDiameter;
						if (m_Style.UpDotStyle.bIsFilled) Graphics.FillEllipse(m_BrushUpDot, r); else Graphics.DrawEllipse(m_PenUpDot, r);
					}
				}
			}
			/// <summary>
			/// Labels the minimum and maximum, then each grade load not within 0.01 of one already
			/// labelled, and adds a tick at every positive grade load unless a grid is requested.
			/// Fewer than 2 grades get only the minimum and maximum labels.
			/// </summary>
			protected override void DrawXCoordinate(Graphics Graphics)
			{
				base.DrawXCoordinate(Graphics);
				// X轴坐标
				StringFormat StringFormat = new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.NoWrap);
				StringFormat.LineAlignment = m_bIsUp ? StringAlignment.Near : StringAlignment.Far;
				StringFormat.Alignment = StringAlignment.Center;
				PointF Org = new PointF();
				Org.X = m_rcCurve.Left;
				Org.Y = m_bIsUp ? m_rcCurve.Bottom + m_Style.fLongScale : m_rcCurve.Top - m_Style.fLongScale;
				// 最小刻度
				string strLabel = string.Format("{0:F0}", m_fXMin);
				SolidBrush Brush = new SolidBrush(m_Style.ScaleFont.Color);
				Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);
				// 最大刻度
				float fLength = m_rcCurve.Width * 9.0f / 10.0f;
				Org.X = m_rcCurve.Left + fLength;
				strLabel = string.Format("{0:F0}", m_fXMax);
				Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);
				// 记录等级
				if (m_Doc.JyDataInfo.nGradeCount < 2)
				{
					Brush.Dispose();
					return;
				}
				int nCount = m_Doc.JyDataInfo.nGradeCount;
				// Holds the loads already labelled; slots for skipped grades stay 0, the same as
				// m_fXMin.
				float[] fValue = new float[nCount + 1];
				fValue[0] = m_fXMin;
				fValue[nCount] = m_fXMax;
				for (int i = 0; i < nCount; i++) // 有些等级是相同的
				{
					float fGrade = m_Doc.JyData[i].fQGrade;
					bool bExist = false;
					foreach (float tt in fValue)
					{
						if (Math.Abs(fGrade - tt) < 0.01f)
							bExist = true;
					}
					if (!bExist)
					{
						// The position assumes m_fXMin is 0, as CalcMaxMinValue sets it here.
						Org.X = m_rcCurve.Left + fLength * fGrade / m_fXMax;
						strLabel = string.Format("{0:F0}", fGrade);
						Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);
						// 刻度
						fValue[i + 1] = fGrade;
					}
				}
				Brush.Dispose();
				if (m_Style.nGridNum > 0) return;
				// 刻度
				float fOrgY = m_bIsUp ? m_rcCurve.Bottom : m_rcCurve.Top;
				float fEndY = m_bIsUp ? fOrgY + m_Style.fLongScale : fOrgY - m_Style.fLongScale;
				for (int i = 0; i < nCount; i++) // 有些等级是相同的
				{
					float fGrade = m_Doc.JyData[i].fQGrade;
					if (fGrade > 0)
					{
						float fScaleX = m_rcCurve.Left + fLength * fGrade / m_fXMax;
						Graphics.DrawLine(m_PenCoordinate, fScaleX, fOrgY, fScaleX, fEndY);
					}
				}
			}
			protected override void DrawGrid(Graphics Graphics)
			{
			}
			protected PointF GetGradePoint(int nGrade)
			{
				// An index past the last grade gives (0,0).
				if (nGrade >= m_Doc.JyData.Count) return new PointF(0, 0);
				return GetPoint(m_Doc.JyData[nGrade].fQGrade, m_Doc.JyData[nGrade].fSEnd);
			}
			protected PointF GetUpGradePoint(int nGrade)
			{
				if (nGrade >= m_Doc.JyData.Count) return new PointF(0, 0);
				return GetPoint(m_Doc.JyData[nGrade].fQGrade, m_Doc.JyData[nGrade].fSUpEnd);
			}
			/// <summary>
			/// Linear mapping onto 90% of the rectangle. Example: range 0..2000 and a 100-pixel
			/// width put load 500 at 25% of 90, 22.5 pixels from the left edge.
			/// </summary>
			private PointF GetPoint(float fQGrade, float fS)
			{
				//  根据JyData的记录得到坐标点
				float fWidth = m_rcCurve.Width * 0.9f;
				float fHeight = m_rcCurve.Height * 0.9f;
				float xZL = m_fXMax - m_fXMin;
				float yZL = m_fYMax - m_fYMin;
				float xValue = (fQGrade - m_fXMin) / xZL;
				float yValue = (fS - m_fYMin) / yZL;
				return new PointF()
				{
					X = m_rcCurve.Left + fWidth * xValue,
					Y = m_bIsUp ? m_rcCurve.Bottom - fHeight * yValue : m_rcCurve.Top + fHeight * yValue,
				};
			}
		}
		/// <summary>
		/// Settlement versus log time: one polyline per load grade through its samples with
		/// positive TimeCount, with X log-scaled from the smallest first positive time to twice the
		/// longest grade time.
		/// </summary>
		internal class Slgt : Curve
		{
			public Slgt(JyDoc Doc)			//	构造函数Doc:数据
				: base(Doc)
			{
				m_strScaleX = "t (min)";
				m_strScaleY = "s (mm)";
				m_strTitle = "s-lgt 曲线";
			}
			/// <summary>
			/// Time labels are drawn only up to half of m_fXMax and only where the text clears the
			/// previous label and the maximum label; left tracks the right edge of the last label
			/// drawn. Ticks skip times strictly between half and the maximum, and times at the
			/// minimum.
			/// </summary>
			protected override void DrawXCoordinate(Graphics Graphics)
			{
				base.DrawXCoordinate(Graphics);
				// X轴坐标
				StringFormat StringFormat = new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.NoWrap);
				StringFormat.LineAlignment = m_bIsUp ? StringAlignment.Near : StringAlignment.Far;
				StringFormat.Alignment = StringAlignment.Center;
				PointF Org = new PointF();
				Org.X = m_rcCurve.Left;
				Org.Y = m_bIsUp ? m_rcCurve.Bottom + m_Style.fLongScale : m_rcCurve.Top - m_Style.fLongScale;
				// 最小刻度
				string strLabel = string.Format("{0:F0}", m_fXMin);
				SolidBrush Brush = new SolidBrush(m_Style.ScaleFont.Color);
				Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);
				// 最大刻度
				float fLength = m_rcCurve.Width * 0.9f;
				Org.X = m_rcCurve.Left + fLength;
				strLabel = string.Format("{0:F0}", m_fXMax);
				Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);
				SizeF size = System.Windows.Forms.TextRenderer.MeasureText(strLabel, m_FontScale);
				float right = Org.X - size.Width / 2;
				float left = m_rcCurve.Left;
				// 加载时间
				List<short> timeList = new List<short>();
				timeList.InsertRange(0, m_Doc.JyDataInfo.LoadTimeList);
				// The maximum is added so that its tick is drawn.
				timeList.Add((short)m_fXMax);
				foreach (short TimeCount in timeList)
				{
					if (TimeCount > m_fXMax / 2 + 0.01f) continue;
					if (TimeCount < m_fXMin - 0.01f) continue;
					Org.X = GetPointF(TimeCount, 0).X;
					strLabel = string.Format("{0:D}", TimeCount);
					size = System.Windows.Forms.TextRenderer.MeasureText(strLabel, m_FontScale);
					if (Org.X - size.Width / 2 > left + 1 && (Org.X + size.Width / 2 < right - 1))
					{
						Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);
						left = Org.X + size.Width / 2;
					}
				}
				Brush.Dispose();
				if (m_Style.nGridNum > 0) return;
				// 刻度
				float fOrgY = m_bIsUp ? m_rcCurve.Bottom : m_rcCurve.Top;
				float fEndY = m_bIsUp ? fOrgY + m_Style.fLongScale : fOrgY - m_Style.fLongScale;
				foreach (short TimeCount in timeList)
				{
					if (TimeCount > m_fXMax + 0.01f) continue;
					if (TimeCount < m_fXMin + 0.01f) continue;
					if (TimeCount > m_fXMax / 2 + 0.01f && TimeCount < m_fXMax - 0.01f) continue;
					float fScaleX = GetPointF(TimeCount, 0).X;
					Graphics.DrawLine(m_PenCoordinate, fScaleX, fOrgY, fScaleX, fEndY);
				}
			}
			/// <summary>
			/// Grades with a non-positive duration are skipped, and so are samples at time 0, whose
			/// logarithm is undefined. Each grade gets its load label two long-tick lengths right
			/// of its last point, in kPa in ground-test mode and in kN otherwise.
			/// </summary>
			protected override void DrawCurve(Graphics Graphics)
			{
				int nCount = m_Doc.JyDataInfo.nLoadGradeCount;
				SolidBrush Brush = new SolidBrush(m_Style.LabelFont.Color);
				StringFormat StringFormat = new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.NoWrap);
				StringFormat.LineAlignment = StringAlignment.Center;
				StringFormat.Alignment = StringAlignment.Near;
				string strLabel;
				PointF Org = new PointF();
				PointF Org2 = new PointF();
				RectangleF r = new RectangleF(0, 0, m_Style.DotStyle.fDiameter, m_Style.DotStyle.fDiameter);
				for (int i = 0; i < nCount; i++)
				{
					JyGradeStruct grade = m_Doc.JyData[i];
					if (grade.nTime <= 0) continue;
					bool flag = true;
					for (int j = 0; j < grade.RecordList.Count; j++)
					{
						short nTime = grade.RecordList[j].nTimeCount;
						if (nTime <= 0) continue;
						Org2 = GetPointF(nTime, grade.RecordList[j].fSAverage);
						if (!flag)
						{
							Graphics.DrawLine(m_PenLoad, Org, Org2);
						}
						else
						{
							flag = false;
						}
						Org = Org2;
						r.X = Org.X - m_Style.DotStyle.fDiameter / 2;
						r.Y = Org.Y - m_Style.DotStyle.fDiameter / 2;
						if (m_Style.DotStyle.bIsFilled) Graphics.FillEllipse(m_BrushDot, r); else Graphics.DrawEllipse(m_PenDot, r);
					}
					Org2.X += m_Style.fLongScale * 2;
					if (m_Doc.IsGroundTest)
						strLabel = string.Format("{0:F0} kPa", grade.fQGrade);
					else
						strLabel = string.Format("{0:F0} kN", grade.fQGrade);
					Graphics.DrawString(strLabel, m_FontLable, Brush, Org2, StringFormat);
				}
				Brush.Dispose();
			}
			/// <summary>
			/// X is (log t − log min) / (log max − log min) of 90% of the width. Example: min 5,
			/// max 240 and t 60 give about 0.642.
			/// </summary>
			protected PointF GetPointF(float nTime, float fS)
			{
				float fWidth = m_rcCurve.Width * 0.9f;
				float fHeight = m_rcCurve.Height * 0.9f;
				float xZL = (float)(Math.Log10(m_fXMax) - Math.Log10(m_fXMin));
				float yZL = m_fYMax - m_fYMin;
				float xValue = (float)((Math.Log10(nTime) - Math.Log10(m_fXMin)) / xZL);
				float yValue = (fS - m_fYMin) / yZL;
				return new PointF()
				{
					X = m_rcCurve.Left + fWidth * xValue,
					Y = m_bIsUp ? m_rcCurve.Bottom - fHeight * yValue : m_rcCurve.Top + fHeight * yValue,
				};
			}
			/// <summary>
			/// Keeps the Y range from the base. X starts at the smallest of each grade's first
			/// positive TimeCount and ends at twice nGradeTimeMax; with no positive time it stays
			/// 1..2.
			/// </summary>
			protected override void CalcMaxMinValue()
			{
				base.CalcMaxMinValue();
				m_fXMin = 1.0f;
				m_fXMax = 2.0f;
				int nMinTime = Int32.MaxValue;
				for (int i = 0; i < m_Doc.JyData.Count; i++)
				{
					JyGradeStruct grade = m_Doc.JyData[i];
					for (int j = 0; j < grade.RecordList.Count; j++)
					{
						if (grade.RecordList[j].nTimeCount > 0)
						{
							nMinTime = Math.Min(grade.RecordList[j].nTimeCount, nMinTime);
							break;
						}
					}
				}
				if (nMinTime == Int32.MaxValue) return;
				m_fXMin = nMinTime;
				m_fXMax = m_Doc.JyDataInfo.nGradeTimeMax * 2;
			}
			protected override void DrawGrid(Graphics Graphics)
			{
			}
		}
		/// <summary>
		/// Settlement versus log load for the load grades, starting at the origin.
		/// </summary>
		internal class SlgQ : Curve
		{
			public SlgQ(JyDoc Doc)			//	构造函数Doc:数据
				: base(Doc)
			{
				m_strScaleX = "Q (kN)";
				m_strScaleY = "s (mm)";
				m_strTitle = "s-lgQ 曲线";
			}
			/// <summary>
			/// Labels the maximum, then each load above 1 whose text clears the previous label and
			/// the maximum label; ticks go at loads above 1 that lie right of the left edge, unless
			/// a grid is requested.
			/// </summary>
			protected override void DrawXCoordinate(Graphics Graphics)
			{
				base.DrawXCoordinate(Graphics);
				// X轴坐标
				StringFormat StringFormat = new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.NoWrap);
				StringFormat.LineAlignment = m_bIsUp ? StringAlignment.Near : StringAlignment.Far;
				StringFormat.Alignment = StringAlignment.Center;
				float fWidth = m_rcCurve.Width * 9.0f / 10.0f;
				PointF Org = new PointF();
				Org.X = m_rcCurve.Left + fWidth;
				Org.Y = m_bIsUp ? m_rcCurve.Bottom + m_Style.fLongScale : m_rcCurve.Top - m_Style.fLongScale;
				string strLabel = string.Format("{0:F0}", m_fXMax);
				SolidBrush Brush = new SolidBrush(m_Style.ScaleFont.Color);
				Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);

				SizeF size = System.Windows.Forms.TextRenderer.MeasureText(strLabel, m_FontScale);
				float right = Org.X - size.Width / 2;
				float left = m_rcCurve.Left;
				// 记录等级
				if (m_Doc == null)
				{
					Brush.Dispose();
					return;
				}

				int i;
				float fGrade;
				for (i = 0; i < m_Doc.JyDataInfo.nLoadGradeCount; i++)
				{
					fGrade = m_Doc.JyData[i].fQGrade;
					if (fGrade <= 1.0f)
						continue;
					Org.X = GetGradePoint(i).X;
					strLabel = string.Format("{0:F0}", fGrade);
					size = System.Windows.Forms.TextRenderer.MeasureText(strLabel, m_FontScale);
					if (Org.X - size.Width / 2 > left + 1 && (Org.X + size.Width / 2 < right - 1))
					{
						Graphics.DrawString(strLabel, m_FontScale, Brush, Org, StringFormat);
						left = Org.X + size.Width / 2;
					}
				}
				Brush.Dispose();
				if (m_Style.nGridNum > 0) return;
				// 刻度
				float fOrgY = m_bIsUp ? m_rcCurve.Bottom : m_rcCurve.Top;
				float fEndY = m_bIsUp ? fOrgY + m_Style.fLongScale : fOrgY - m_Style.fLongScale;
				for (i = 0; i < m_Doc.JyDataInfo.nLoadGradeCount; i++)
				{
					fGrade = m_Doc.JyData[i].fQGrade;
					if (fGrade <= 1.0f)
						continue;
					float fScaleX = GetGradePoint(i).X;
					if (fScaleX > m_rcCurve.Left) Graphics.DrawLine(m_PenCoordinate, fScaleX, fOrgY, fScaleX, fEndY);
				}
			}
			/// <summary>
			/// Lines join all load grades from the origin; dots are drawn only for loads above 1,
			/// since smaller loads sit clamped at the left edge.
			/// </summary>
			protected override void DrawCurve(Graphics Graphics)
			{
				if (m_Doc == null) return;
				int Count = m_Doc.JyDataInfo.nLoadGradeCount;
				PointF Org = GetZeroPoint();
				PointF Org2;
				for (int i = 0; i < Count; i++)
				{
					Org2 = GetGradePoint(i);
					Graphics.DrawLine(m_PenLoad, Org, Org2);
					Org = Org2;
				}
				RectangleF r = new RectangleF();
				for (int i = 0; i < Count; i++)
				{
					if (m_Doc.JyData[i].fQGrade <= 1.0f) continue;
					Org2 = GetGradePoint(i);
					r.X = Org2.X - m_Style.DotStyle.fDiameter / 2;
					r.Y = Org2.Y - m_Style.DotStyle.fDiameter / 2;
					r.Height = m_Style.DotStyle.fDiameter;
					r.Width = m_Style.DotStyle.fDiameter;
					if (m_Style.DotStyle.bIsFilled) Graphics.FillEllipse(m_BrushDot, r); else Graphics.DrawEllipse(m_PenDot, r);
				}
			}
			/// <summary>
			/// Loads at or below m_fXMin clamp to the left edge and loads at or above m_fXMax to
			/// the right end of the axis; loads between are placed by logarithm. Y is linear, as in
			/// Qs.
			/// </summary>
			protected PointF GetGradePoint(int nGrade)
			{
				if (nGrade >= m_Doc.JyData.Count) return new PointF(0, 0);
				float fWidth = m_rcCurve.Width * 0.9f;
				float fHeight = m_rcCurve.Height * 0.9f;
				float xZL = (float)(Math.Log10(m_fXMax) - Math.Log10(m_fXMin));
				float yZL = m_fYMax - m_fYMin;
				float xValue = m_Doc.JyData[nGrade].fQGrade;
				float yValue = m_Doc.JyData[nGrade].fSEnd;
				PointF point = new PointF();
				if (xValue >= m_fXMax)
				{
					point.X = m_rcCurve.Left + fWidth;
				}
				else if (xValue <= m_fXMin)
				{
					point.X = m_rcCurve.Left;
				}
				else
				{
					double logRatio = (Math.Log10(xValue) - Math.Log10(m_fXMin)) / xZL;
					point.X = m_rcCurve.Left + fWidth * (float)logRatio;
				}
				float fValue = (yValue - m_fYMin) / yZL;
				point.Y = m_bIsUp ? m_rcCurve.Bottom - fHeight * fValue : m_rcCurve.Top + fHeight * fValue;
				return point;
			}
			/// <summary>
			/// Places the first load above 1 a third of the way along the log axis. Example: first
			/// load 200 and maximum 2000 give a half span of 0.5 and a minimum of about 63.2, so
			/// 200 sits at 1/3. With no load above 1 the minimum used is 1; fewer than 2 grades
			/// keep the base range.
			/// </summary>
			protected override void CalcMaxMinValue()
			{
				base.CalcMaxMinValue();
				if (m_Doc.JyDataInfo.nGradeCount < 2) return;
				double minValue = 1.0f;
				for (int i = 0; i < m_Doc.JyDataInfo.nGradeCount; i++)
				{
					if (m_Doc.JyData[i].fQGrade > minValue)
					{
						minValue = m_Doc.JyData[i].fQGrade;
						break;
					}
				}
				double maxValue = m_Doc.JyDataInfo.fQMax;
				double halfLogSpan = (Math.Log10(maxValue) - Math.Log10(minValue)) / 2;
				double logXMin = Math.Log10(minValue) - halfLogSpan;
				m_fXMin = (float)Math.Pow(10, logXMin);
			}
			protected override void DrawGrid(Graphics Graphics)
			{
			}
		}
		/// <summary>
		/// Sizes here are for a 1000-pixel image and are scaled in OnPrepareDC before any drawing.
		/// </summary>
		internal struct tagJyCurveFormat
		{
			public tagJyLineStyle CoordinateStyle;
			public tagJyLineStyle LoadCurveStyle;
			public tagJyLineStyle UnloadCurveStyle;
			public tagJyLineStyle LabelLineStyle;
			public tagJyLineStyle UpCurveStyle;
			public tagJyFontStyle TitleFontEn;
			public tagJyFontStyle TitleFontCn;
			public tagJyFontStyle ScaleFont;
			public tagJyFontStyle LabelFont;
			public tagJyDotStyle DotStyle;
			public tagJyDotStyle UpDotStyle;
			public int nGridNum;                  // 网格线数,0表示不绘制网格线
			public float fLongScale;              // 长刻度线长,0表示不绘制长刻度线
			public float fShortScale;             // 短刻度线长,0表示不绘制短刻度线
			public float fArrowWidth;             // 箭头宽度,0表示不绘制箭头
			public float fArrowHeight;            // 箭头高度,0表示不绘制箭头
			public Color crBkgnd;                 // 绘图背景色
		}
		internal struct tagJyLineStyle
		{
			public DashStyle PenStyle;            // 曲线样式
			public float fWidth;                  // 曲线宽度,为零时为单象素画线
			public Color Color;                   // 曲线颜色
		}
		internal struct tagJyDotStyle
		{
			public float fDiameter;               // 标记点大小,0表示不绘制标记点
			public Color Color;                   // 标记点颜色
			public bool bIsFilled;                // 标记点是实心
		}
		internal struct tagJyFontStyle
		{
			public float fHeight;                 // 字体高
			public Color Color;                   // 字体颜色
			public string strName;                // 字体类型
		}
		#endregion

		#region JycFileClass
		#region JycFlieStruct
		/// <summary>
		/// 静载文件试块参数
		/// </summary>
		internal struct tagPileParam_JycFile
		{
			/// <summary>
			/// A fixed 504-byte parameter block; the byte counts in the field comments give the
			/// order that SaveToStream writes and the byte-reading constructor reads.
			/// </summary>
			public byte[] cTestSite;			// 32
			public byte[] cPileName;			// 16
			public UInt32 TestTime;				// 4
			public Int32 nTestObject;			// 4
			public Int32 nPileDiameter;			// 4
			public Int32 nPressUnit;			// 4
			public double fBoardArea;			// 8
			public double fTransRatio;			// 8
			public double fPileLength;			// 8
			public Int32 nCoordinateDirect;		// 4
			public Int32 nCoordinateMode;		// 4
			public Int32 nCoordinateXMax;		// 4
			public double fCoordinateYMin;		// 8
			public double fCoordinateYMax;		// 8
			public Int32 nReserve;				// 4
			public int[] LoadSampleGap;			// 48
			public int[] UnloadSampleGap;		// 48
			public int[] ChannelUsed;			// 48
			public int[] ChannelCalc;			// 48
			public byte[] MZNo;					// 192
			/// <summary>
			/// Builds the block from a document with at least one grade. TestTime is whole seconds
			/// since 1970 in UTC of the first sample, 0 when out of range. The gap tables turn
			/// sorted cumulative times into intervals: 0, 5, 15, 30, 45 give 0, 5, 10, 15, 15
			/// padded to 12 with the last gap. Channel code is 1 for down, 2 for up only, 0 for
			/// none.
			/// </summary>
			public tagPileParam_JycFile(string strProjectName, string strPileNo, JyDoc doc)
			{
				cTestSite = JyDoc.GetBytes(strProjectName, 32);
				cPileName = JyDoc.GetBytes(strPileNo, 16);

				TimeSpan ts = doc.JyData[0].RecordList[0].SampleTime.ToUniversalTime() - new DateTime(1970, 1, 1); // 开始记录时间
				UInt32 dt32 = (ts.TotalSeconds < 0) || (ts.TotalSeconds >= Int32.MaxValue) ? (UInt32)0 : (UInt32)ts.TotalSeconds;
				TestTime = dt32;
				nTestObject = doc.IsGroundTest ? 1 : 0;
				nPressUnit = doc.IsGroundTest ? 1 : 0;
				fBoardArea = doc.BoardArea;
				fTransRatio = 1.0;
				fPileLength = 0.0;
				nPileDiameter = 0;
				nCoordinateDirect = doc.IsUp ? 2 : 1;
				nCoordinateMode = 0;
				nCoordinateXMax = 1000;
				fCoordinateYMin = 0;
				fCoordinateYMax = 1;
				nReserve = 0;
				LoadSampleGap = new Int32[12];
				LoadSampleGap[0] = 0;
				int ii = 1;
				for (int i = 0; i < doc.JyDataInfo.LoadTimeList.Count && ii < 12; i++)
				{
					// A leading 0 is skipped because slot 0 already holds 0.
					if (i == 0 && doc.JyDataInfo.LoadTimeList[i] == 0) continue;
					if (i == 0) LoadSampleGap[ii] = doc.JyDataInfo.LoadTimeList[i]; else LoadSampleGap[ii] = doc.JyDataInfo.LoadTimeList[i] - doc.JyDataInfo.LoadTimeList[i - 1];
					ii++;
				}
				for (int i = ii; i < 12; i++)
				{
					LoadSampleGap[i] = LoadSampleGap[ii - 1];
				}
				UnloadSampleGap = new Int32[12];
				UnloadSampleGap[0] = 0;
				ii = 1;
				for (int i = 0; i < doc.JyDataInfo.UnloadTimeList.Count && ii < 12; i++)
				{
					if (i == 0 && doc.JyDataInfo.UnloadTimeList[i] == 0) continue;
					if (i == 0) UnloadSampleGap[ii] = doc.JyDataInfo.UnloadTimeList[i]; else UnloadSampleGap[ii] = doc.JyDataInfo.UnloadTimeList[i] - doc.JyDataInfo.UnloadTimeList[i - 1];
					ii++;
				}
				for (int i = ii; i < 12; i++)
				{
					UnloadSampleGap[i] = UnloadSampleGap[ii - 1];
				}
				ChannelUsed = new Int32[12];
				ChannelCalc = new Int32[12];
				for (int i = 0; i < 12; i++)
				{
					ChannelUsed[i] = doc.JyDataInfo.SensorDown[i] ? 1 : (doc.JyDataInfo.SensorUp[i] ? 2 : 0);
					ChannelCalc[i] = doc.JyDataInfo.SensorDown[i] ? 1 : 0;
				}
				MZNo = new byte[192];
			}
			/// <summary>
			/// Reads the fields in the order SaveToStream writes them, using BitConverter, which
			/// follows the machine's byte order; nPos is a local copy, so the caller moves past the
			/// block itself.
			/// </summary>
			public tagPileParam_JycFile(byte[] data, int nPos)
			{
				cTestSite = new byte[32];
				cPileName = new byte[16];
				LoadSampleGap = new Int32[12];
				UnloadSampleGap = new Int32[12];
				ChannelUsed = new Int32[12];
				ChannelCalc = new Int32[12];
				MZNo = new byte[192];
				for (int i = 0; i < cTestSite.Length; i++)
				{
					cTestSite[i] = data[nPos + i];
				}
				nPos += cTestSite.Length;
				for (int i = 0; i < cPileName.Length; i++)
				{
					cPileName[i] = data[nPos + i];
				}
				nPos += cPileName.Length;
				TestTime = BitConverter.ToUInt32(data, nPos);
				nPos += sizeof(UInt32);
				nTestObject = BitConverter.ToInt32(data, nPos);
				nPos += sizeof(Int32);
				nPileDiameter = BitConverter.ToInt32(data, nPos);
				nPos += sizeof(Int32);
				nPressUnit = BitConverter.ToInt32(data, nPos);
				nPos += sizeof(Int32);
				fBoardArea = BitConverter.ToDouble(data, nPos);
				nPos += sizeof(double);
				fTransRatio = BitConverter.ToDouble(data, nPos);
				nPos += sizeof(double);
				fPileLength = BitConverter.ToDouble(data, nPos);
				nPos += sizeof(double);
				nCoordinateDirect = BitConverter.ToInt32(data, nPos);
				nPos += sizeof(Int32);
				nCoordinateMode = BitConverter.ToInt32(data, nPos);
				nPos += sizeof(Int32);
				nCoordinateXMax = BitConverter.ToInt32(data, nPos);
				nPos += sizeof(Int32);
				fCoordinateYMin = BitConverter.ToDouble(data, nPos);
				nPos += sizeof(double);
				fCoordinateYMax = BitConverter.ToDouble(data, nPos);
				nPos += sizeof(double);
				nReserve = BitConverter.ToInt32(data, nPos);
				nPos += sizeof(Int32);
				for (int i = 0; i < LoadSampleGap.Length; i++)
				{
					LoadSampleGap[i] = BitConverter.ToInt32(data, nPos);
					nPos += sizeof(Int32);
				}
				for (int i = 0; i < UnloadSampleGap.Length; i++)
				{
					UnloadSampleGap[i] = BitConverter.ToInt32(data, nPos);
					nPos += sizeof(Int32);
				}
				for (int i = 0; i < ChannelUsed.Length; i++)
				{
					ChannelUsed[i] = BitConverter.ToInt32(data, nPos);
					nPos += sizeof(Int32);
				}
				for (int i = 0; i < ChannelCalc.Length; i++)
				{
					ChannelCalc[i] = BitConverter.ToInt32(data, nPos);
					nPos += sizeof(Int32);
				}
				for (int i = 0; i < MZNo.Length; i++)
				{
					MZNo[i] = data[nPos + i];
				}
			}
			/// <summary>
			/// Writes 504 bytes only when the arrays hold 12 entries and the byte fields 32, 16 and
			/// 192 bytes, as both constructors create them.
			/// </summary>
			public void SaveToStream(BinaryWriter w)
			{
				w.Write(this.cTestSite);
				w.Write(this.cPileName);
				w.Write(this.TestTime);
				w.Write(this.nTestObject);
				w.Write(this.nPileDiameter);
				w.Write(this.nPressUnit);
				w.Write(this.fBoardArea);
				w.Write(this.fTransRatio);
				w.Write(this.fPileLength);
				w.Write(this.nCoordinateDirect);
				w.Write(this.nCoordinateMode);
				w.Write(this.nCoordinateXMax);
				w.Write(this.fCoordinateYMin);
				w.Write(this.fCoordinateYMax);
				w.Write(this.nReserve);
				for (int i = 0; i < LoadSampleGap.Length; i++) w.Write(LoadSampleGap[i]);
				for (int i = 0; i < UnloadSampleGap.Length; i++) w.Write(UnloadSampleGap[i]);
				for (int i = 0; i < ChannelUsed.Length; i++) w.Write(ChannelUsed[i]);
				for (int i = 0; i < ChannelCalc.Length; i++) w.Write(ChannelCalc[i]);
				w.Write(this.MZNo);
			}
		}
		/// <summary>
		/// 记录数据
		/// </summary>
		internal struct tagOneData_JycFile
		{
			/// <summary>
			/// A 120-byte detail record: four ints, 12 channel displacements and the average.
			/// </summary>
			public int QGrade;
			public int QDirect;
			public int Q;
			public int TimeGap;
			public double[] s;
			public double sAverage;
			/// <summary>
			/// Each channel takes its down value, else its up value, else 0; the load is truncated
			/// after adding 0.01, and TimeGap is left at 0 for the caller to set.
			/// </summary>
			public tagOneData_JycFile(int nGrade, JyRecordStruct JyRecord)
			{
				this.QGrade = nGrade;
				this.QDirect = JyRecord.nDirect;
				this.Q = (int)(JyRecord.fQGrade + 0.01f);
				this.TimeGap = 0;
				this.s = new double[12];
				for (int i = 0; i < 12; i++)
				{
					this.s[i] = JyRecord.fS[i].HasValue ? JyRecord.fS[i].Value : (JyRecord.fUpS[i].HasValue ? JyRecord.fUpS[i].Value : 0);
				}
				this.sAverage = JyRecord.fSAverage;
			}
			public void SaveToStream(BinaryWriter w)//保存记录数据信息
			{
				w.Write(this.QGrade);
				w.Write(this.QDirect);
				w.Write(this.Q);
				w.Write(this.TimeGap);
				for (int i = 0; i < 12; i++)
				{
					w.Write(this.s[i]);
				}
				w.Write(this.sAverage);
			}
		}
		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////////
		// 通过JYC文件构造
		public JyDoc(byte[] data)
		{
			// Loads a JYC byte array; the reader sets the up-channel flag itself while filling
			// rows.
			InitData();
			MakeJyDataFromJyFile(data);
		}
		/// <summary>
		/// Checks the header, reads the parameter block, skips the disk-parameter section, then
		/// turns each 120-byte detail record into a row of the detail layout and hands the table to
		/// MakeJyData. A read past the end of data or a failed conversion is rethrown with a
		/// general message.
		/// </summary>
		private void MakeJyDataFromJyFile(byte[] data)
		{
			byte[] head = new byte[] { 64, 82, 83, 45, 74, 89, 67, 0 };	// 文件头"@RS-JYC"
			for (int i = 0; i < head.Length; i++)
			{
				// Data shorter than the header, or any byte that differs, throws before anything
				// is parsed.
				if (data.Length < i + 1 || head[i] != data[i])
				{
					throw new Exception("该文件格式不是武汉岩海公司的静载数据文件格式！\r\n");
				}
			}
			int nPos = head.Length;
			try
			{
				// 试块参数
				int nLength = BitConverter.ToInt32(data, nPos);
				// The block starts after its length field, and nPos then moves by the whole
				// length, which includes that field.
				tagPileParam_JycFile PileParams = new tagPileParam_JycFile(data, nPos + 4);
				// The fixed-width fields decode with their trailing zero bytes kept as '\0'
				// characters.
				m_strSerialNo = Encoding.GetEncoding("gb2312").GetString(PileParams.cTestSite);
				m_strPileNo = Encoding.GetEncoding("gb2312").GetString(PileParams.cPileName);
				nPos += nLength;
				m_fBoardArea = (float)PileParams.fBoardArea;
				m_bIsGroundTest = PileParams.nTestObject == 1;
				// Uplift mode needs direction code 2 and a file that is not a ground test,
				// matching what the writer stores.
				m_bIsUp = !m_bIsGroundTest && PileParams.nCoordinateDirect == 2;
				// 盘区参数
				nLength = BitConverter.ToInt32(data, nPos);
				nPos += nLength;
				DataTable JyData = new DataTable("Jy_DetailsData");		// 静载试验数据明细表结构
				JyData.Columns.Add("Id", typeof(int));
				JyData.Columns.Add("BasicInfoId", typeof(int));
				JyData.Columns.Add("SampleTime", typeof(DateTime));
				JyData.Columns.Add("LoadDirect", typeof(Byte));
				JyData.Columns.Add("Grade", typeof(Byte));
				JyData.Columns.Add("SampleCount", typeof(short));
				JyData.Columns.Add("TimeCount", typeof(short));
				JyData.Columns.Add("Loading", typeof(float));
				JyData.Columns.Add("RealLoading", typeof(float));
				JyData.Columns.Add("RealPress", typeof(float));
				for (int i = 0; i < 12; i++)
				{
					JyData.Columns.Add(string.Format("S{0:D}", i + 1), typeof(float));
				}
				JyData.Columns.Add("SAverage", typeof(float));
				JyData.Columns.Add("CreateTime", typeof(DateTime));
				JyData.Columns.Add("CreaterName", typeof(string));
				for (int i = 0; i < 12; i++)
				{
					JyData.Columns.Add(string.Format("U{0:D}", i + 1), typeof(float));
				}
				// 记录数据
				nLength = BitConverter.ToInt32(data, nPos);
				nPos += 4;
				// The count is (length − 4) / 120; bytes left over are ignored.
				int recordCount = (nLength - 4) / 120;
				// Times are rebuilt by adding TestTime seconds to a fixed base of 1970-01-01
				// 08:00.
				DateTime sampleTime = new DateTime(1970, 1, 1, 8, 0, 0) + new TimeSpan(10000000L * PileParams.TestTime);
				DateTime gradeTime = sampleTime;
				int nGrade = -1;
				int nIndex = 0;
				for (int i = 0; i < recordCount; i++)
				{
					tagOneData_JycFile rd = new tagOneData_JycFile();
					rd.s = new double[12];
					rd.QGrade = BitConverter.ToInt32(data, nPos);
					nPos += 4;
					rd.QDirect = BitConverter.ToInt32(data, nPos);
					nPos += 4;
					rd.Q = BitConverter.ToInt32(data, nPos);
					nPos += 4;
					rd.TimeGap = BitConverter.ToInt32(data, nPos);
					nPos += 4;
					for (int j = 0; j < rd.s.Length; j++)
					{
						rd.s[j] = BitConverter.ToDouble(data, nPos);
						nPos += 8;
					}
					rd.sAverage = BitConverter.ToDouble(data, nPos);
					nPos += 8;
					// A new QGrade value starts a new grade, and times restart from that grade's
					// start. Sample indices read back start at 1 within each grade.
					if (nGrade != rd.QGrade)
					{
						// gradeTime becomes the last sample time of the previous grade, so gaps 0,
						// 5 and 15 in a grade that follows a sample at 10:00 give 10:00, 10:05 and
						// 10:15.
						gradeTime = sampleTime;
						nGrade = rd.QGrade;
						nIndex = 1;
					}
					else
					{
						nIndex++;
					}
					sampleTime = gradeTime + new TimeSpan(0, rd.TimeGap, 0);
					DataRow Row = JyData.NewRow();
					Row[0] = i + 1;
					Row[1] = 1;
					Row[2] = sampleTime;
					Row[3] = rd.QDirect;
					Row[4] = rd.QGrade;
					Row[5] = nIndex;
					Row[6] = rd.TimeGap;
					Row[7] = (float)rd.Q;
					// In files with the pressure-unit flag the measured load is rebuilt by
					// multiplying by the area, e.g. 200 × 2.0 = 400, while the theoretical load
					// keeps the stored value.
					if (PileParams.nPressUnit == 1 && m_fBoardArea > 0.001f)
					{
						Row[8] = rd.Q * m_fBoardArea;
					}
					else
					{
						Row[8] = Row[7];
					}
					Row["SAverage"] = (float)rd.sAverage;
					Row["CreateTime"] = Row[2];
					Row["CreaterName"] = "fenlerio";
					for (int j = 0; j < rd.s.Length; j++)
					{
						// A channel marked 1 in ChannelCalc fills the down column and one marked 2
						// in ChannelUsed the up column; a channel with neither stays null in both,
						// so MakeJyData marks it absent.
						if (PileParams.ChannelCalc[j] == 1)
						{
							Row[string.Format("S{0:D}", j + 1)] = (float)rd.s[j];
						}
						if (PileParams.ChannelUsed[j] == 2)
						{
							Row[string.Format("U{0:D}", j + 1)] = (float)rd.s[j];
							m_bIncludeUpChannel = true;
						}
					}
					JyData.Rows.Add(Row);
				}
				// Ground-test mode and area were set as fields above, so the loads stay in the
				// units stored in the file.
				MakeJyData(JyData);
			}
			catch (Exception error)
			{
				throw new Exception("读取文件时出现意外错误！该数据可能不完整或存储格式不正确。\r\n" + error.Message);
			}
		}
		#endregion
	}
}
