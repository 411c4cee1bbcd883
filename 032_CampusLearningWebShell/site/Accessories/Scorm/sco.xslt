<?xml version="1.0" encoding="utf-8"?>
<!--
  Страницы SCO пакета по данным продукта (NorlavexScormData): набор файлов /Files/File (FileName, Content),
  которые TMiddleToScorm пишет в sco/<FileName>. Для каждого узла, кроме групп, - страница <NodeID>.html
  с текстом вопроса и вариантами ответа (тип 1 - один ответ, 2 - несколько, 5 - порядок); sco.js - сценарий
  страниц: находит API SCORM 2004 (API_1484_11) проигрывателя и сообщает через него ответ учащегося
  (cmi.interactions.0.learner_response: идентификаторы ответов через запятую) и завершение SCO.
  Правильные ответы в пакет не попадают: ответ проверяет сервер (TScormPlayer) по product.bin.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no" encoding="utf-8" />

  <xsl:key name="type" match="/NorlavexScormData/NodeType" use="NodeTypeID" />
  <xsl:key name="question" match="/NorlavexScormData/Question" use="NodeID" />
  <xsl:key name="answers" match="/NorlavexScormData/Answer" use="NodeID" />

  <xsl:template match="/NorlavexScormData">
    <Files>
      <xsl:for-each select="Node[key('type', NodeTypeID)/TypeName != 'группа']">
        <xsl:call-template name="page" />
      </xsl:for-each>
      <File>
        <FileName>sco.js</FileName>
        <Content><xsl:call-template name="script" /></Content>
      </File>
    </Files>
  </xsl:template>

  <xsl:template name="page">
    <xsl:variable name="type" select="key('type', NodeTypeID)/TypeName" />
    <xsl:variable name="answers" select="key('answers', NodeID)" />
    <File>
      <FileName><xsl:value-of select="NodeID" />.html</FileName>
      <Content>
        <html>
          <head>
            <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
            <title><xsl:value-of select="Caption" /></title>
            <link rel="stylesheet" type="text/css" href="sco.css" />
            <script type="text/javascript" src="sco.js"><xsl:text> </xsl:text></script>
          </head>
          <body data-node="{NodeID}" data-type="{$type}" onload="ScoStart()" onunload="ScoFinish()">
            <h3><xsl:value-of select="Caption" /></h3>
            <div class="question"><xsl:value-of select="key('question', NodeID)/QuestionText" /><xsl:text> </xsl:text></div>
            <xsl:if test="$answers">
              <div class="hint">
                <xsl:choose>
                  <xsl:when test="$type = '2'">$resource:QuestionMultiple</xsl:when>
                  <xsl:when test="$type = '5'">$resource:QuestionOrder</xsl:when>
                  <xsl:otherwise>$resource:QuestionSingle</xsl:otherwise>
                </xsl:choose>
              </div>
              <form id="answers" onsubmit="return false">
                <xsl:for-each select="$answers">
                  <xsl:sort select="AnswerText" />
                  <label class="answer">
                    <xsl:choose>
                      <xsl:when test="$type = '5'">
                        <select name="position" data-answer="{AnswerID}" onchange="ScoSave()">
                          <option value=""><xsl:text>-</xsl:text></option>
                          <xsl:for-each select="$answers">
                            <option value="{position()}"><xsl:value-of select="position()" /></option>
                          </xsl:for-each>
                        </select>
                      </xsl:when>
                      <xsl:when test="$type = '2'">
                        <input type="checkbox" name="answer" value="{AnswerID}" onclick="ScoSave()" />
                      </xsl:when>
                      <xsl:otherwise>
                        <input type="radio" name="answer" value="{AnswerID}" onclick="ScoSave()" />
                      </xsl:otherwise>
                    </xsl:choose>
                    <xsl:text> </xsl:text>
                    <xsl:value-of select="AnswerText" />
                  </label>
                </xsl:for-each>
              </form>
            </xsl:if>
            <div id="status" class="status" data-saved="$resource:AnswerSaved" data-noapi="$resource:NoApi"><xsl:text> </xsl:text></div>
          </body>
        </html>
      </Content>
    </File>
  </xsl:template>

  <xsl:template name="script">
// Сценарий страницы SCO: связь с проигрывателем через API SCORM 2004
var scoApi = null;

function ScoFindApi(win) {
  for (var i = 0; win != null &amp;&amp; i &lt; 10; i++) {
    if (win.API_1484_11 != null) return win.API_1484_11;
    if (win.parent == null || win.parent == win) break;
    win = win.parent;
  }
  return null;
}

function ScoStatus(attr) {
  var status = document.getElementById('status');
  if (status) status.innerHTML = status.getAttribute(attr);
}

// ответ учащегося: идентификаторы выбранных ответов (для порядка - по возрастанию номера) через запятую
function ScoResponse() {
  var type = document.body.getAttribute('data-type');
  var form = document.getElementById('answers');
  if (!form) return '';
  var result = [];
  if (type == '5') {
    var selects = form.getElementsByTagName('select');
    var items = [];
    for (var i = 0; i &lt; selects.length; i++)
      if (selects[i].value != '') items.push({ id: selects[i].getAttribute('data-answer'), position: parseInt(selects[i].value, 10) });
    items.sort(function (a, b) { return a.position - b.position; });
    for (var j = 0; j &lt; items.length; j++) result.push(items[j].id);
  } else {
    var inputs = form.getElementsByTagName('input');
    for (var k = 0; k &lt; inputs.length; k++)
      if (inputs[k].checked) result.push(inputs[k].value);
  }
  return result.join(',');
}

// восстановление сохраненного ответа
function ScoRestore(response) {
  if (!response) return;
  var ids = response.split(',');
  var form = document.getElementById('answers');
  if (!form) return;
  var inputs = form.getElementsByTagName('input');
  for (var i = 0; i &lt; inputs.length; i++)
    inputs[i].checked = ids.indexOf(inputs[i].value) &gt;= 0;
  var selects = form.getElementsByTagName('select');
  for (var j = 0; j &lt; selects.length; j++) {
    var position = ids.indexOf(selects[j].getAttribute('data-answer'));
    selects[j].value = position &gt;= 0 ? String(position + 1) : '';
  }
}

function ScoStart() {
  scoApi = ScoFindApi(window);
  if (scoApi == null) { ScoStatus('data-noapi'); return; }
  scoApi.Initialize('');
  ScoRestore(scoApi.GetValue('cmi.interactions.0.learner_response'));
}

function ScoSave() {
  if (scoApi == null) return;
  var type = document.body.getAttribute('data-type');
  scoApi.SetValue('cmi.interactions.0.id', 'Node_' + document.body.getAttribute('data-node'));
  scoApi.SetValue('cmi.interactions.0.type', type == '5' ? 'sequencing' : 'choice');
  scoApi.SetValue('cmi.interactions.0.learner_response', ScoResponse());
  scoApi.SetValue('cmi.completion_status', 'completed');
  // оценку ставит сервер по ответу; здесь - признак, что результат есть
  scoApi.SetValue('cmi.score.scaled', '0');
  scoApi.Commit('');
  ScoStatus('data-saved');
}

function ScoFinish() {
  if (scoApi == null) return;
  scoApi.Terminate('');
  scoApi = null;
}
  </xsl:template>
</xsl:stylesheet>
