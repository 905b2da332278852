using UnityEngine;
using System;
using System.IO;
using System.Xml;

/// <summary>
/// Holds one XmlDocument and its root node. Create and Load replace both, and Close drops both.
/// </summary>
public class XmlFile
{

    private XmlDocument _document = null;
    private XmlNode		_root;

	/// <summary>
	/// Leaves the document null, so call Create or Load before any lookup or add.
	/// </summary>
	public XmlFile()
	{
	}

	// 프로퍼티
	public XmlDocument document
	{
		get{ return _document; }
	}
	/// <summary>
	/// Only Create sets this, so it stays null after Load or Close.
	/// </summary>
	public XmlNode root
	{
		get{ return _root; }
	}

	// 소멸자
	~XmlFile()
	{
		// 닫는다
		Close();
	}


	// 문서 생성 Save용
	public void Create()
	{
		// 닫는다
		Close();

		// 문서를 만든다
		_document = new XmlDocument();

		// 문서에 추가한다
		_document.AppendChild(_document.CreateXmlDeclaration("1.0", "utf-8", "yes"));

		// root노드 추가
		_root = _document.CreateNode(XmlNodeType.Element, "root", String.Empty);
		// The root is appended after the declaration, so it follows the declaration in the saved
		// file.
		_document.AppendChild(this.root);
	}

	// 문서 저장
	public bool Save(string fullPathName)
	{
		// 문서가 없다면
		if(_document == null)
			return false;

		// 경로가 비어있다면
		if(string.IsNullOrEmpty(fullPathName))
			return false;

		try
		{
			// 저장한다
			_document.Save(fullPathName);
		}
		catch(Exception)
		{
			return false;
		}
		
		// 성공
		return true;
	}

	// 문서 로드
	public bool Load(string fullPathName)
	{
		// 경로가 비어있다면
		if(string.IsNullOrEmpty(fullPathName))
			return false;

		// 파일이 존재하지 않는다면
		if(!File.Exists(fullPathName))
			return false;

		// 닫는다
		Close();

		// Close has already run here, so the previous document is gone whatever this load does.
		try
		{
			// 문서를 만든다
			_document = new XmlDocument();

			// 로드한다.
			_document.Load(fullPathName);
		}
		catch(Exception)
		{
			return false;
		}

		// 성공
		return true;
	}

	// 바이트로 로드
	public bool Load(byte[] bytes)
	{
		// Null or empty bytes return false before Close, so the current document stays loaded.
		if(bytes == null || bytes.Length <= 0)
			return false;

		// 닫는다
		Close();

		// The bytes are decoded as UTF-8, without a leading byte order mark, before LoadXml parses them.
		try
		{
			// 문서를 만든다
			_document = new XmlDocument();

			// 문자열로 바꾼다
			string str = System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
			
			// 로드한 다음
			_document.LoadXml(str);
		}
		catch(Exception)
		{
			return false;
		}
		
		// 성공
		return true;
	}


	// 문서 닫기
	public void Close()
	{
		_root = null;
		_document = null;
	}

	// LookUp. 노드 찾기
	public XmlNodeList SelectNodes(string xpath)
	{
		// Needs an open document, because _document is null until Create or Load.
		return _document.SelectNodes(xpath);
	}
	public XmlNodeList SelectNodes(XmlNode rootNode, string xpath)
	{
		return rootNode.SelectNodes(xpath);
	}
	public XmlNode SelectSingleNode(string xpath)
	{
		return _document.SelectSingleNode(xpath);
	}

	// 노드 추가
	public XmlNode AddNode(XmlNode parentNode, string nodeName)
	{
		// 노드를 만든다.
		XmlNode node = _document.CreateNode(XmlNodeType.Element, nodeName, String.Empty);
		
		// 노드를 추가한다
		parentNode.AppendChild(node);
		return node;
	}

	// 노드 추가
	public XmlElement AddElement(XmlNode parentNode, string elementName, string innerText)
	{
		// 노드를 만든다.
		XmlElement element = _document.CreateElement(elementName);
		element.InnerText = innerText;

		// 노드를 추가한다
		parentNode.AppendChild(element);
		return element;
	}
	public XmlElement AddElement(XmlNode parentNode, string elementName, float value)
	{
		// ToString here and float.Parse in InnerFloat both use the invariant culture, so values
		// round-trip whatever the device's decimal separator.
		return AddElement(parentNode, elementName, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}
	public XmlElement AddElement(XmlNode parentNode, string elementName, int value)
	{
		return AddElement(parentNode, elementName, value.ToString());
	}

	// 속성 추가
	public void AddAttribute(XmlNode node, string name, string value)
	{
		// 새로운 속성
		XmlAttribute attribute = _document.CreateAttribute(name);
		attribute.Value = value;
		
		// 속성 추가
		node.Attributes.Append(attribute);
	}
	public void AddAttribute(XmlNode node, string name, int value)
	{
		// 새로운 속성
		XmlAttribute attribute = _document.CreateAttribute(name);
		attribute.Value = value.ToString();
		
		// 속성 추가
		node.Attributes.Append(attribute);
	}

	public string AttributeText(XmlNode node, string name)
	{
		XmlAttributeCollection attributes = node.Attributes;
		XmlNode item = attributes.GetNamedItem(name);
		if(item == null)
			return string.Empty;
		
		return item.Value;
	}

	/// <summary>
	/// A missing attribute gives string.Empty, which int.Parse rejects with FormatException.
	/// </summary>
	public int AttributeInt(XmlNode node, string name)
	{
		string text = AttributeText(node, name);
		return int.Parse(text);
	}

	public byte AttributeByte(XmlNode node, string name)
	{
		string text = AttributeText(node, name);
		// byte.Parse accepts only 0 to 255, so text like "256" throws OverflowException.
		return byte.Parse(text);
	}




	// 원소 값 리턴
	public string InnerText(XmlNode node, string name)
	{
		// node[name] is the first child element with that name. A missing one yields the default,
		// but text that is present still goes through Parse and can throw.
		if(node[name] == null)
			return string.Empty;
		
		return node[name].InnerText;
	}

	public float InnerFloat(XmlNode node, string name)
	{
		if(node[name] == null)
			return 0.0f;
		
		return float.Parse(node[name].InnerText, System.Globalization.CultureInfo.InvariantCulture);
	}

	public int InnerInt(XmlNode node, string name)
	{
		if(node[name] == null)
			return 0;
		
		return int.Parse(node[name].InnerText);
	}

	public byte InnerByte(XmlNode node, string name)
	{
		if(node[name] == null)
			return 0;
		
		return byte.Parse(node[name].InnerText);
	}

	public Vector3 InnerVector3(XmlNode node, string name)
	{
		if(node[name] == null)
			return Vector3.zero;

		Vector3 vtr = Vector3.zero;
		// A failed conversion also returns Vector3.zero, so it reads the same as a stored zero
		// vector.
		if(Util.ConvertToVector3(node[name].InnerText, out vtr) == false)
			return Vector3.zero;

		return vtr;
	}
}
