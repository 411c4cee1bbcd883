<?xml version="1.0" encoding="utf-8"?>
<!--
  Документ нового шаблона в документ старого (TNewDocToOldDocTemplate, вид 10): NorlavexScormData (GetXml, читается без
  пространств имен) -> документ WordML, который Word сохраняет как <TPCode>.doc. Тексты вопросов и ответов - фрагменты WordML
  строками (содержимое абзаца ячейки или абзацы ячейки): xsl:value-of выводит их экранированными, конвертер возвращает им
  разметку. Документ - по старому шаблону, который читает TOldBelronoConverter: строки заголовка "Дисциплина: …", таблица
  тем "Тема | Задания" с номерами вопросов (узлы с вопросами по их родителям), затем вопросы: "N. Тип задания: T Вес: W",
  текст вопроса и ответы - таблица "N) | ответ" и строка "Ответ: номера правильных" (1, 2), таблица пар (3),
  строка "Ответ: вариант; вариант" (4).
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:w="http://schemas.microsoft.com/office/word/2003/wordml" xmlns:wx="http://schemas.microsoft.com/office/word/2003/auxHint">
  <xsl:output method="xml" encoding="utf-8" />
  <xsl:key name="type" match="NodeType" use="NodeTypeID" />
  <xsl:key name="children" match="Node" use="ParentNodeID" />
  <xsl:key name="question" match="Question" use="NodeID" />
  <xsl:key name="answers" match="Answer" use="NodeID" />

  <xsl:template match="/*">
    <xsl:processing-instruction name="mso-application">progid="Word.Document"</xsl:processing-instruction>
    <w:wordDocument>
      <w:body>
        <wx:sect>
          <xsl:apply-templates select="Product/DiscipName" />
          <xsl:apply-templates select="Product/DiscipCode" />
          <xsl:apply-templates select="Product/Author" />
          <xsl:apply-templates select="Product/Manager" />
          <xsl:apply-templates select="Product/Typesetter" />
          <xsl:call-template name="Table">
            <xsl:with-param name="Rows">
              <w:tr>
                <xsl:call-template name="Cell"><xsl:with-param name="Text">Тема</xsl:with-param></xsl:call-template>
                <xsl:call-template name="Cell"><xsl:with-param name="Text">Задания</xsl:with-param></xsl:call-template>
              </w:tr>
              <xsl:for-each select="Node[key('children', NodeID)[key('question', NodeID)]]">
                <w:tr>
                  <xsl:call-template name="Cell"><xsl:with-param name="Text" select="Caption" /></xsl:call-template>
                  <xsl:call-template name="Cell">
                    <xsl:with-param name="Text">
                      <xsl:for-each select="key('children', NodeID)[key('question', NodeID)]">
                        <xsl:value-of select="count(preceding-sibling::Node[key('question', NodeID)]) + 1" />
                        <xsl:if test="position() != last()">, </xsl:if>
                      </xsl:for-each>
                    </xsl:with-param>
                  </xsl:call-template>
                </w:tr>
              </xsl:for-each>
            </xsl:with-param>
          </xsl:call-template>
          <xsl:apply-templates select="Node[key('question', NodeID)]" />
        </wx:sect>
      </w:body>
    </w:wordDocument>
  </xsl:template>

  <!-- Строки заголовка документа -->
  <xsl:template match="DiscipName"><w:p><w:r><w:t>Дисциплина: <xsl:call-template name="Text"><xsl:with-param name="Text" select="." /></xsl:call-template></w:t></w:r></w:p></xsl:template>
  <xsl:template match="DiscipCode"><w:p><w:r><w:t>Код дисциплины: <xsl:call-template name="Text"><xsl:with-param name="Text" select="." /></xsl:call-template></w:t></w:r></w:p></xsl:template>
  <xsl:template match="Author"><w:p><w:r><w:t>Разработчик: <xsl:call-template name="Text"><xsl:with-param name="Text" select="." /></xsl:call-template></w:t></w:r></w:p></xsl:template>
  <xsl:template match="Manager"><w:p><w:r><w:t>Менеджер: <xsl:call-template name="Text"><xsl:with-param name="Text" select="." /></xsl:call-template></w:t></w:r></w:p></xsl:template>
  <xsl:template match="Typesetter"><w:p><w:r><w:t>Наборщик: <xsl:call-template name="Text"><xsl:with-param name="Text" select="." /></xsl:call-template></w:t></w:r></w:p></xsl:template>

  <!-- Вопрос: номер по порядку узлов с вопросами, тип и вес, текст вопроса, ответы -->
  <xsl:template match="Node">
    <xsl:variable name="Answers" select="key('answers', NodeID)" />
    <w:p>
      <w:r>
        <w:t><xsl:value-of select="count(preceding-sibling::Node[key('question', NodeID)]) + 1" />. Тип задания: <xsl:value-of select="key('type', NodeTypeID)/TypeName" /><xsl:if test="Weight &gt;= 0"> Вес: <xsl:value-of select="Weight" /></xsl:if></w:t>
      </w:r>
    </w:p>
    <xsl:call-template name="Paragraphs"><xsl:with-param name="Xml" select="key('question', NodeID)/QuestionText" /></xsl:call-template>
    <xsl:choose>
      <xsl:when test="$Answers/AnswerText1">
        <xsl:call-template name="Table">
          <xsl:with-param name="Rows">
            <xsl:for-each select="$Answers">
              <w:tr>
                <w:tc><xsl:call-template name="Paragraphs"><xsl:with-param name="Xml" select="AnswerText1" /></xsl:call-template></w:tc>
                <w:tc><xsl:call-template name="Paragraphs"><xsl:with-param name="Xml" select="AnswerText2" /></xsl:call-template></w:tc>
              </w:tr>
            </xsl:for-each>
          </xsl:with-param>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$Answers/IsRight">
        <xsl:call-template name="Table">
          <xsl:with-param name="Rows">
            <xsl:for-each select="$Answers">
              <w:tr>
                <xsl:call-template name="Cell"><xsl:with-param name="Text" select="concat(position(), ')')" /></xsl:call-template>
                <w:tc><xsl:call-template name="Paragraphs"><xsl:with-param name="Xml" select="AnswerText" /></xsl:call-template></w:tc>
              </w:tr>
            </xsl:for-each>
          </xsl:with-param>
        </xsl:call-template>
        <w:p>
          <w:r>
            <w:t>Ответ: <xsl:for-each select="$Answers[IsRight = 'true']"><xsl:value-of select="count(preceding-sibling::Answer[NodeID = current()/NodeID]) + 1" /><xsl:if test="position() != last()">, </xsl:if></xsl:for-each></w:t>
          </w:r>
        </w:p>
      </xsl:when>
      <xsl:otherwise>
        <w:p>
          <w:r>
            <w:t>Ответ: <xsl:for-each select="$Answers"><xsl:sort select="Position" data-type="number" /><xsl:value-of select="AnswerText" /><xsl:if test="position() != last()">; </xsl:if></xsl:for-each></w:t>
          </w:r>
        </w:p>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Абзацы фрагмента WordML: содержимое одного абзаца оборачивается в абзац -->
  <xsl:template name="Paragraphs">
    <xsl:param name="Xml" />
    <xsl:choose>
      <xsl:when test="starts-with($Xml, '&lt;w:p&gt;') or starts-with($Xml, '&lt;w:p ')"><xsl:value-of select="$Xml" /></xsl:when>
      <xsl:otherwise><w:p><xsl:value-of select="$Xml" /></w:p></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Ячейка с текстом -->
  <xsl:template name="Cell">
    <xsl:param name="Text" />
    <w:tc><w:p><w:r><w:t><xsl:call-template name="Text"><xsl:with-param name="Text" select="$Text" /></xsl:call-template></w:t></w:r></w:p></w:tc>
  </xsl:template>

  <!-- Таблица в две колонки с рамкой и пустой абзац за ней (иначе Word сливает соседние таблицы) -->
  <xsl:template name="Table">
    <xsl:param name="Rows" />
    <w:tbl>
      <w:tblPr>
        <w:tblW w:w="0" w:type="auto" />
        <w:tblBorders>
          <w:top w:val="single" w:sz="4" w:space="0" w:color="auto" />
          <w:left w:val="single" w:sz="4" w:space="0" w:color="auto" />
          <w:bottom w:val="single" w:sz="4" w:space="0" w:color="auto" />
          <w:right w:val="single" w:sz="4" w:space="0" w:color="auto" />
          <w:insideH w:val="single" w:sz="4" w:space="0" w:color="auto" />
          <w:insideV w:val="single" w:sz="4" w:space="0" w:color="auto" />
        </w:tblBorders>
      </w:tblPr>
      <w:tblGrid><w:gridCol w:w="3000" /><w:gridCol w:w="6600" /></w:tblGrid>
      <xsl:copy-of select="$Rows" />
    </w:tbl>
    <w:p />
  </xsl:template>

  <!-- Простой текст (не фрагмент WordML): конвертер возвращает разметку всему выводу (&lt; &gt; &amp;), поэтому
       символы &, <, > текста экранируются еще раз -->
  <xsl:template name="Text">
    <xsl:param name="Text" />
    <xsl:variable name="Char" select="substring(translate($Text, translate($Text, '&amp;&lt;&gt;', ''), ''), 1, 1)" />
    <xsl:choose>
      <xsl:when test="$Char = ''"><xsl:value-of select="$Text" /></xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="substring-before($Text, $Char)" />
        <xsl:choose>
          <xsl:when test="$Char = '&amp;'">&amp;amp;</xsl:when>
          <xsl:when test="$Char = '&lt;'">&amp;lt;</xsl:when>
          <xsl:otherwise>&amp;gt;</xsl:otherwise>
        </xsl:choose>
        <xsl:call-template name="Text"><xsl:with-param name="Text" select="substring-after($Text, $Char)" /></xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
