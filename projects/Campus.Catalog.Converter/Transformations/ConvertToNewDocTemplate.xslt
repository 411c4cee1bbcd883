<?xml version="1.0" encoding="utf-8"?>
<!--
  Экзамен, тест-тренинг, глоссарий старого формата (TOldBelronoConverter, TTestTreningConverter, TGlossarConverter; виды 7-9):
  NorlavexScormData (dsStorage.WriteXml, читается без пространств имен) -> тело (w:body) документа нового шаблона, который
  Word сохраняет в .doc для TScormDocConverter (вид 1). Тексты вопросов и ответов - фрагменты WordML строками: xsl:value-of
  выводит их экранированными, конвертер возвращает им разметку. Документ - по шаблону, который читают TScormDocConverter
  (загрузчики узлов) и TNewDocToOldDocTemplate: таблица заголовка продукта (подпись колонки Product - значение), затем на каждый
  узел заголовок (стиль "1", "2" - уровень узла), таблица атрибутов (тип; у группы код темы и количество замешанных подузлов,
  у вопроса вес) и у вопроса таблица вопроса: строка текста вопроса, затем строки ответов - "+" у правильного и ответ (1, 2),
  пара (3), ответ в порядке Position (4, 5).
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:w="http://schemas.microsoft.com/office/word/2003/wordml" xmlns:wx="http://schemas.microsoft.com/office/word/2003/auxHint">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:key name="type" match="NodeType" use="NodeTypeID" />
  <xsl:key name="children" match="Node" use="ParentNodeID" />
  <xsl:key name="question" match="Question" use="NodeID" />
  <xsl:key name="answers" match="Answer" use="NodeID" />

  <xsl:template match="/*">
    <wx:sect>
      <xsl:call-template name="Table">
        <xsl:with-param name="Rows">
          <xsl:call-template name="Row"><xsl:with-param name="Name">Вид продукта</xsl:with-param><xsl:with-param name="Value" select="Product/TPKindName" /></xsl:call-template>
          <xsl:call-template name="Row"><xsl:with-param name="Name">Код продукта</xsl:with-param><xsl:with-param name="Value" select="Product/TPCode" /></xsl:call-template>
          <xsl:call-template name="Row"><xsl:with-param name="Name">Дисциплина</xsl:with-param><xsl:with-param name="Value" select="Product/DiscipName" /></xsl:call-template>
          <xsl:call-template name="Row"><xsl:with-param name="Name">Код дисциплины</xsl:with-param><xsl:with-param name="Value" select="Product/DiscipCode" /></xsl:call-template>
          <xsl:call-template name="Row"><xsl:with-param name="Name">Количество заданий</xsl:with-param><xsl:with-param name="Value" select="Product/QuestionsCount" /></xsl:call-template>
          <xsl:call-template name="Row"><xsl:with-param name="Name">Разработчик</xsl:with-param><xsl:with-param name="Value" select="Product/Author" /></xsl:call-template>
          <xsl:call-template name="Row"><xsl:with-param name="Name">Менеджер</xsl:with-param><xsl:with-param name="Value" select="Product/Manager" /></xsl:call-template>
          <xsl:call-template name="Row"><xsl:with-param name="Name">Наборщик</xsl:with-param><xsl:with-param name="Value" select="Product/Typesetter" /></xsl:call-template>
          <w:tr><w:tc><w:p><w:r><w:t>Описание</w:t></w:r></w:p></w:tc><w:tc><xsl:value-of select="Product/Description" /></w:tc></w:tr>
        </xsl:with-param>
      </xsl:call-template>
      <xsl:apply-templates select="Node[not(ParentNodeID)]" />
    </wx:sect>
  </xsl:template>

  <!-- Узел: заголовок (у вопроса без заголовка - "Задание N"), таблица атрибутов, таблица вопроса, затем подузлы уровнем ниже -->
  <xsl:template match="Node">
    <xsl:param name="Level" select="1" />
    <w:p>
      <w:pPr><w:pStyle w:val="{$Level}" /></w:pPr>
      <w:r><w:t><xsl:call-template name="Text"><xsl:with-param name="Text" select="Caption" /></xsl:call-template><xsl:if test="string(Caption) = ''">Задание <xsl:value-of select="count(preceding-sibling::Node[key('question', NodeID)]) + 1" /></xsl:if></w:t></w:r>
    </w:p>
    <xsl:call-template name="Table">
      <xsl:with-param name="Rows">
        <xsl:call-template name="Row"><xsl:with-param name="Name">Тип</xsl:with-param><xsl:with-param name="Value" select="key('type', NodeTypeID)/TypeName" /></xsl:call-template>
        <xsl:choose>
          <xsl:when test="key('question', NodeID)">
            <xsl:call-template name="Row"><xsl:with-param name="Name">Вес</xsl:with-param><xsl:with-param name="Value" select="Weight" /></xsl:call-template>
          </xsl:when>
          <xsl:otherwise>
            <xsl:call-template name="Row"><xsl:with-param name="Name">Код темы</xsl:with-param><xsl:with-param name="Value" select="DiscipThemeID" /></xsl:call-template>
            <xsl:call-template name="Row"><xsl:with-param name="Name">Количество замешанных подузлов</xsl:with-param><xsl:with-param name="Value" select="UsageCount" /></xsl:call-template>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:with-param>
    </xsl:call-template>
    <xsl:for-each select="key('question', NodeID)">
      <xsl:call-template name="Table">
        <xsl:with-param name="Rows">
          <w:tr><w:tc><w:tcPr><w:gridSpan w:val="2" /></w:tcPr><xsl:value-of select="QuestionText" /></w:tc></w:tr>
          <xsl:for-each select="key('answers', NodeID)">
            <xsl:sort select="Position" data-type="number" />
            <w:tr>
              <xsl:choose>
                <xsl:when test="AnswerText1">
                  <w:tc><xsl:value-of select="AnswerText1" /></w:tc>
                  <w:tc><xsl:value-of select="AnswerText2" /></w:tc>
                </xsl:when>
                <xsl:when test="IsRight">
                  <w:tc><w:p><w:r><w:t><xsl:if test="IsRight = 'true'">+</xsl:if></w:t></w:r></w:p></w:tc>
                  <w:tc><xsl:value-of select="AnswerText" /></w:tc>
                </xsl:when>
                <xsl:otherwise>
                  <w:tc><w:tcPr><w:gridSpan w:val="2" /></w:tcPr><xsl:value-of select="AnswerText" /></w:tc>
                </xsl:otherwise>
              </xsl:choose>
            </w:tr>
          </xsl:for-each>
        </xsl:with-param>
      </xsl:call-template>
    </xsl:for-each>
    <xsl:apply-templates select="key('children', NodeID)">
      <xsl:with-param name="Level" select="$Level + 1" />
    </xsl:apply-templates>
  </xsl:template>

  <!-- Строка таблицы из двух ячеек: название и значение -->
  <xsl:template name="Row">
    <xsl:param name="Name" />
    <xsl:param name="Value" />
    <w:tr>
      <w:tc><w:p><w:r><w:t><xsl:value-of select="$Name" /></w:t></w:r></w:p></w:tc>
      <w:tc><w:p><w:r><w:t><xsl:call-template name="Text"><xsl:with-param name="Text" select="$Value" /></xsl:call-template></w:t></w:r></w:p></w:tc>
    </w:tr>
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
